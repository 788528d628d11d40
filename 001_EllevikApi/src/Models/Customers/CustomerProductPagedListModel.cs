/*
 * Adds a product category id to the paging fields inherited from BasePagedModel.
 */
using Ellevik.Api.Framework.Models;


namespace Ellevik.Api.Models.Customers;

public record CustomerProductPagedListModel : BasePagedModel
{
    public int ProductCategoryId { get; set; }
}
