/*
 * Keeps the stock of each product per warehouse and the product's overall quantity in step. Stock
 * in and stock out find or create the WarehouseProduct row, change its Quantity, save it, write a
 * history record through the record service with the current user's Id, and then recompute the
 * product's Quantity as the sum over all its warehouse rows. That order matters: the sum is taken
 * after the update is saved, so it includes the new amount. Insert, update, delete, lookup by id
 * and the paged list are thin wrappers over the repository.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Data;
using Ellevik.Services.Caching;
using Ellevik.Services.Products;
using Microsoft.Extensions.Caching.Distributed;

namespace Ellevik.Services.Warehouses
{
    /// <summary>
    /// WarehouseProduct service
    /// </summary>
    public class WarehouseProductService : IWarehouseProductService
    {
        #region Fields

        /// <summary>
        /// Rows hold the current stock Quantity of a product in a warehouse.
        /// </summary>
        private readonly IRepository<WarehouseProduct> _warehouseProductRepository;
        /// <summary>
        /// Receives one history record for each stock movement that goes through.
        /// </summary>
        private readonly IWarehouseProductRecordService _warehouseProductRecordService;
        /// <summary>
        /// Used to read a product's category for new rows and to save the recomputed total
        /// Quantity.
        /// </summary>
        private readonly IProductService _productService;
        /// <summary>
        /// AllowStockMinus decides whether stock out may take more than a row holds.
        /// </summary>
        private readonly ProductSettings _productSettings;
        /// <summary>
        /// Supplies the current user, whose Id is stored on each history record.
        /// </summary>
        private readonly IWorkContext _workContext;
        #endregion Fields

        #region Ctor


        public WarehouseProductService(
            IRepository<WarehouseProduct> warehouseProductRepository, 
            IWarehouseProductRecordService warehouseProductRecordService, 
            IProductService productService, 
            ProductSettings productSettings, 
            IWorkContext workContext)
        {
            _warehouseProductRepository = warehouseProductRepository;
            _warehouseProductRecordService = warehouseProductRecordService;
            _productService = productService;
            _productSettings = productSettings;
            _workContext = workContext;
        }

        #endregion Ctor

        #region Methods
        /// <summary>
        /// Insert
        /// </summary>
        public virtual async Task InsertAsync(WarehouseProduct entity)
        {
            await _warehouseProductRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Update
        /// </summary>
        public virtual async Task UpdateAsync(WarehouseProduct entity)
        {
            await _warehouseProductRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Delete
        /// </summary>
        public virtual async Task DeleteAsync(WarehouseProduct entity)
        {
            await _warehouseProductRepository.DeleteAsync(entity);
        }

        public virtual async Task<WarehouseProduct> GetEntityByIdAsync(int id)
        {
            return await _warehouseProductRepository.GetByIdAsync(id, cache => default);
        }

        /// <summary>
        /// Gets all warehouse products
        /// </summary>
        /// <param name="productId">Product identifier; 0 to load all warehouse products</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>Warehouse products</returns>
        public virtual async Task<IPagedList<WarehouseProduct>> GetPagedListAsync(
            int productId = 0,
            int pageIndex = 0,
            int pageSize = int.MaxValue,
            bool showUsable = true)
        {
            // Starts from all rows; a productId of 0 or less leaves the query unfiltered.
            var query = _warehouseProductRepository.Table;

            if (productId > 0)
                query = query.Where(c => c.ProductId == productId);

            query = query.OrderByDescending(c => c.Id); ;
            // Newest rows come first by Id; the prepared query is returned from the function as
            // is, and the default pageSize of int.MaxValue yields a single page.
            return await _warehouseProductRepository.GetAllPagedAsync(func => query, pageIndex, pageSize);
        }

        /// <summary>
        /// Stock in
        /// </summary>
        /// <param name="warehouseType">Warehouse type</param>
        /// <param name="warehouseOperationType">Warehouse operation type</param>
        /// <param name="warehouseId">Warehouse identifier</param>
        /// <param name="productId">Product identifier</param>
        /// <param name="quantity">Quantity</param>
        /// <param name="batchNumber">Batch number</param>
        /// <param name="description">Description</param>
        /// <param name="orderId">Order identifier</param>
        /// <returns>bool</returns>
        public virtual async Task<bool> InStockAsync(WarehouseType warehouseType, WarehouseOperationType warehouseOperationType, int warehouseId, int productId, decimal quantity, string batchNumber, string description, int orderId = 0)
        {
            // The user is loaded before the quantity check, because its Id is needed later for the
            // history record.
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
            // Zero or negative amounts return false before any warehouse row is read or written.
            if (quantity <= decimal.Zero)
            {
                return false;
            }
            // A row is matched on warehouse type, product and warehouse together, so one product
            // can hold separate stock under different warehouse types in the same warehouse.
            var query_record = _warehouseProductRepository.Table.Where(wp => wp.WarehouseTypeId == (int)warehouseType)
                .Where(wp => wp.ProductId == productId).Where(wp => wp.WarehouseId == warehouseId);
            WarehouseProduct warehouseProduct;
            if (query_record.Any())
            {
                warehouseProduct = await query_record.FirstOrDefaultAsync();
            }
            else
            {
                // A new row takes its category from the product and starts at zero; it is inserted
                // first and then goes through the same add and update as an existing row.
                Product product = await _productService.GetEntityByIdAsync(productId);
                warehouseProduct = new WarehouseProduct()
                {
                    Gid = Guid.NewGuid(),
                    WarehouseTypeId = (int)warehouseType,
                    WarehouseId = warehouseId,
                    ProductId = productId,
                    ProductCategoryId=product.ProductCategoryId,
                    Quantity = decimal.Zero,
                    ModifiedUtc = DateTime.UtcNow
                };
                await InsertAsync(warehouseProduct);
            }
            // Example: a row holding 10 that receives 4 becomes 14, and the history record stores
            // 4 with isStockIn true.
            warehouseProduct.Quantity += quantity;
            await UpdateAsync(warehouseProduct);
            await _warehouseProductRecordService.InsertHistoryAsync(warehouseProduct.Id, currentUserinfo.Id, batchNumber, quantity, true, description, warehouseOperationType,orderId);
            // Recomputed after the update so the product total includes this movement.
            await CalculateProductQuantityAsync(productId);
            return true;
        }

        /// <summary>
        /// Out stock
        /// </summary>
        /// <param name="warehouseType">Warehouse type</param>
        /// <param name="warehouseOperationType">Warehouse operation type</param>
        /// <param name="warehouseId">Warehouse identifier</param>
        /// <param name="productId">Product identifier</param>
        /// <param name="quantity">Quantity</param>
        /// <param name="batchNumber">Batch number</param>
        /// <param name="description">Description</param>
        /// <returns>Result</returns>
        public virtual async Task<bool> OutStockAsync(WarehouseType warehouseType, WarehouseOperationType warehouseOperationType, int warehouseId, int productId, decimal quantity, string batchNumber, string description)
        {
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
            if (quantity <= decimal.Zero)
            {
                return false;
            }
            // Unlike stock in, the lookup ignores warehouse type and takes the first row matching
            // product and warehouse.
            var query_record = _warehouseProductRepository.Table.Where(wp => wp.ProductId == productId && wp.WarehouseId == warehouseId);
            WarehouseProduct warehouseProduct;
            if (query_record.Any())
            {
                warehouseProduct = await query_record.FirstOrDefaultAsync();
            }
            else
            {
                // A new row here has only warehouse, product and a zero Quantity set, and it is
                // inserted before the stock check below.
                warehouseProduct = new WarehouseProduct()
                {
                    WarehouseId = warehouseId,
                    ProductId = productId,
                    Quantity = decimal.Zero
                };
                await InsertAsync(warehouseProduct);
            }
            // Example: a row holding 3 asked for 5 returns false and keeps 3; with AllowStockMinus
            // on it becomes -2. Taking exactly what is held passes and leaves 0.
            if (warehouseProduct.Quantity < quantity && !_productSettings.AllowStockMinus)
            {
                return false;
            }
            warehouseProduct.Quantity -= quantity;
            await UpdateAsync(warehouseProduct);
            // The history stores the moved amount with isStockIn false and order id 0, since this
            // method takes no order.
            await _warehouseProductRecordService.InsertHistoryAsync(warehouseProduct.Id, currentUserinfo.Id, batchNumber, quantity, false, description, warehouseOperationType, 0);
            await CalculateProductQuantityAsync(productId);
            return true;
        }

        /// <summary>
        /// Calculate product quantity
        /// </summary>
        /// <param name="productId">Product identifier</param>
        public virtual async Task CalculateProductQuantityAsync(int productId)
        {
            // Sums Quantity over every row of the product, across all warehouses and warehouse
            // types; rows holding 5 and 3 give the product 8. The sum runs in the query, then the
            // product is loaded and saved through the product service.
            var productQuantity =  _warehouseProductRepository.Table.Where(wp => wp.ProductId == productId).Sum(wp => wp.Quantity);
            var product = await _productService.GetEntityByIdAsync(productId);
            product.Quantity = productQuantity;
            await _productService.UpdateAsync(product);
        }
        #endregion Methods
    }
}
