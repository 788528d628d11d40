/*
 * Wraps an attribute-value result of any shape in one untyped Data property.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

public partial record ProductCategoryAttributeValueListModel
{
    #region Properties

    public object Data { get; set; }

    #endregion
}
