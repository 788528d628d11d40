/*
 * Extends BasePagedModel with category, customer and order ids plus a selected brand, all as plain
 * settable properties.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Products;

/// <summary>
///     Represents a product list model
/// </summary>
public record ProductDisplayFieldPagedListModel : BasePagedModel
{
    #region Properties

    public int ProductCategoryId { get; set; }

    public int CustomerId { get; set; }

    public int OrderId { get; set; }
    
    /// <summary>
    /// An MVC SelectListItem holds both the brand's display text and its value.
    /// </summary>
    public SelectListItem SelectedBrand { get; set; }

    #endregion
}
