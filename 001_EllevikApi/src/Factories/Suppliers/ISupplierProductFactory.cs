using Ellevik.Core.Domain.Products;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories.Suppliers
{
    /// <summary>
    /// Represents the interface of the supplier product factory
    /// </summary>
    public interface ISupplierProductFactory
    {
        /// <summary>
        /// Insert or update the supplier product
        /// </summary>
        /// <param name="product">Product</param>
        /// <param name="selectedSuppliers">Selected supplier list</param>
        Task InsertOrUpdateSupplierProductAsync(Product product, IEnumerable<SelectListItem>? selectedSuppliers);

        /// <summary>
        /// Insert or update the supplier product
        /// </summary>
        /// <param name="product">Product</param>
        /// <param name="supplierIds">Supplier identifier collection</param>
        Task InsertOrUpdateSupplierProductAsync(Product product, int[] supplierIds);
    }
}
