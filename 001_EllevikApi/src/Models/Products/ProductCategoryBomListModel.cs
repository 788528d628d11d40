/*
 * Wraps a category BOM result of any shape in one untyped Data property.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

public  partial record ProductCategoryBomListModel
{
    #region Properties

    public object Data { get; set; }

    #endregion
}
