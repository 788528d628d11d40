/*
 * Adds no members; gives product paging its own type over BasePagedModel.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

public record ProductPagedListModel : BasePagedModel
{
}
