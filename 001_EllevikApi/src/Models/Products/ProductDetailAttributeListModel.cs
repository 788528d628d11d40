/*
 * Carries one attribute row for a list display; it gets the base entity model's members and holds
 * its flags as strings, not booleans.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

public record ProductDetailAttributeListModel : BaseEllevikEntityModel
{
    public string AttributeControlTypeName { get; set; }

    public string Name { get; set; }

    public string IsRequiredHtml { get; set; }

    public string SwitchdName { get; set; }

    public string IsStockFiledHtml { get; set; }

    public string DisplayTableListHtml { get; set; }

    public int DisplayOrder { get; set; }

}
