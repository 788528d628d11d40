/*
 * Empty record that adds no members to its base paged model.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

public record ProductCategoryPagedListModel : BasePagedModel
{
    
}
