using Ellevik.Api.Models.Warehouses;
using Ellevik.Core;
using Ellevik.Core.Domain.Warehouses;

namespace Ellevik.Api.Factories.Warehouses
{
    /// <summary>
    /// Represents the interface of the warehouse product model factory
    /// </summary>
    public interface IWarehouseProductModelFactory
    {
        /// <summary>
        /// Prepare the warehouse product list pre model
        /// </summary>
        /// <param name="productCategoryId">Product category identifier</param>
        /// <param name="preModel">Warehouse product list pre model</param>
        /// <returns>Warehouse product list pre model</returns>
        Task<WarehouseProductListPreModel> PrepareWarehouseProductListPreModelAsync(int productCategoryId, WarehouseProductListPreModel preModel);

        /// <summary>
        /// Prepare the warehouse product paged list model
        /// </summary>
        /// <param name="model">Warehouse product paged list model</param>
        /// <param name="productCategoryId">Product category identifier</param>
        /// <param name="warehouseProductPagedList">Warehouse product list</param>
        /// <returns>Warehouse product paged list model</returns>
        Task<WarehouseProductPagedListModel> PrepareWarehouseProductPagedListModelAsync(WarehouseProductPagedListModel model, int productCategoryId, IPagedList<WarehouseProduct> warehouseProductPagedList);
    }
}
