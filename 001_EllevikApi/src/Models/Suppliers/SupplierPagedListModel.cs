/*
 * Adds no members to BasePagedModel; only the type name sets it apart.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Suppliers
{
    public record SupplierPagedListModel : BasePagedModel
    {
    }
}
