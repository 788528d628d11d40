/*
 * Product list column record; all its members come from BaseTableColumnsModel.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

public record ProductListHeadModel : BaseTableColumnsModel
{
}
