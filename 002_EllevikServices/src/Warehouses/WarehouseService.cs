using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Data;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Warehouses
{
    /// <summary>
    /// Warehouse service
    /// </summary>
    public class WarehouseService : IWarehouseService
    {
        #region Fields

        private readonly IRepository<Warehouse> _warehouseRepository;
        private readonly IRepository<WarehouseProduct> _warehouseProductRepository;

        #endregion Fields

        #region Ctor

        public WarehouseService(
            IRepository<Warehouse> warehouseRepository,
            IRepository<WarehouseProduct> warehouseProductRepository)
        {
            _warehouseRepository = warehouseRepository;
            _warehouseProductRepository = warehouseProductRepository;
        }

        #endregion Ctor

        #region Methods
        /// <summary>
        /// Insert
        /// </summary>
        public virtual async Task InsertAsync(Warehouse entity)
        {
            await _warehouseRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Update
        /// </summary>
        public virtual async Task UpdateAsync(Warehouse entity)
        {
            await _warehouseRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Delete
        /// </summary>
        public virtual async Task DeleteAsync(Warehouse entity)
        {
            await _warehouseRepository.DeleteAsync(entity);
        }

        public virtual async Task<Warehouse> GetEntityByIdAsync(int id)
        {
            // The key delegate returns default, so no cache key is built here. A missing id gives
            // null.
            return await _warehouseRepository.GetByIdAsync(id, cache => default);
        }


        /// <summary>
        /// Gets all warehouses
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>Warehouses</returns>
        public virtual async Task<IPagedList<Warehouse>> GetPagedListAsync(
            int productId = 0,
            int pageIndex = 0,
            int pageSize = int.MaxValue,
            bool showUsable = true)
        {
            // The newest warehouses come first by Id. The default pageSize of int.MaxValue returns
            // every warehouse on one page. A product id keeps the warehouses that hold the product.
            var query = _warehouseRepository.Table;
            if (productId > 0)
                query = query.Where(c => _warehouseProductRepository.Table.Any(wp => wp.WarehouseId == c.Id && wp.ProductId == productId));
            return await query.OrderByDescending(c => c.Id).ToPagedListAsync(pageIndex,pageSize);
        }

        /// <summary>
        /// Get warehouse by QR code
        /// </summary>
        public virtual async Task<Warehouse> GetEntityByQRCodeAsync(string QRCode)
        {
            return await _warehouseRepository.Table.Where(c => c.WarehouseNo == QRCode).OrderBy(c => c.Id).FirstOrDefaultAsync();
        }
        #endregion Methods
    }
}
