/*
 * A mutable record that carries a product category BOM entry's settings, its localized values and
 * a list of selectable categories, with both collections starting out empty.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Configuration;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Products;

/// <summary>
/// Represents a product category BOM model
/// </summary>
public record ProductCategoryBomModel : BaseEllevikEntityModel
{
    #region Ctor

    /// <summary>
    /// Both collections start as empty lists, so a newly built model never exposes null for them
    /// and code can enumerate either one, or add to Locales, straight away.
    /// </summary>
    public ProductCategoryBomModel()
    {
        Locales = [];
        ProductCategoryList = [];
    }

    #endregion

    #region Properties
    public string? ParentProductCategoryGid { get; set; }

    public string Name { get; set; }

    public string ProductCategorySystemName { get; set; }

    public bool BasicConfig { get; set; }

    public bool MustSelect { get; set; }

    public bool AutoCreate { get; set; }

    public bool FiexdQuantityEnable { get; set; }
    public int FiexdQuantity { get; set; }

    public int SwitchdCategoryBomId { get; set; }
    public string? DefaultValue { get; set; }
    public bool Deleted { get; set; }
    public int DisplayOrder { get; set; }
    public IList<AttributeLocalizedModel> Locales { get; set; }
    /// <summary>
    /// These are ASP.NET Core MVC select-list items, the form a view uses to render the options of
    /// a dropdown.
    /// </summary>
    public IEnumerable<SelectListItem> ProductCategoryList { get; set; }

    #endregion
}
