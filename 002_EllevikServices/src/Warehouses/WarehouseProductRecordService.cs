/*
 * Writes and reads the stock movement history of warehouse products. Each movement is stored as
 * one WarehouseProductRecord through the repository, stamped with the current UTC time, and
 * WarehouseProductService calls InsertHistoryAsync after each stock in or stock out it completes.
 * Records can be paged per warehouse product, newest first, and the record with the highest Id can
 * be fetched.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Data;
using Ellevik.Services.Caching;
using Microsoft.Extensions.Caching.Distributed;

namespace Ellevik.Services.Warehouses
{
    /// <summary>
    /// WarehouseProductRecord service
    /// </summary>
    public class WarehouseProductRecordService : IWarehouseProductRecordService
    {
        #region Fields

        /// <summary>
        /// Every method in this service reads or writes through this one repository.
        /// </summary>
        private readonly IRepository<WarehouseProductRecord> _warehouseProductRecordRepository;

        #endregion Fields

        #region Ctor


        public WarehouseProductRecordService(
            IRepository<WarehouseProductRecord> warehouseProductRecordRepository)
        {
            _warehouseProductRecordRepository = warehouseProductRecordRepository;
        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Builds the record from the arguments and inserts it at once; CreatedUtc is set here, so
        /// callers cannot supply their own time. Quantity is the amount moved, not the resulting
        /// stock, isStockIn gives the direction, and orderId stays 0 when no order is linked.
        /// </summary>
        public virtual async Task InsertHistoryAsync(int WarehouseProductId, int UserinfoId, string batchNumber, decimal Quantity,bool isStockIn, string description,WarehouseOperationType warehouseOperationType,int orderId=0)
        {

            var warehouseProductRecord = new WarehouseProductRecord()
            {
                WarehouseProductId=WarehouseProductId,
                UserinfoId=UserinfoId,
                BatchNumber=batchNumber,
                Quantity = Quantity,
                IsStockIn=isStockIn,
                Description = description,
                WarehouseOperationType=warehouseOperationType,
                OrderId=orderId,
                CreatedUtc = DateTime.UtcNow
            };
            await _warehouseProductRecordRepository.InsertAsync(warehouseProductRecord);
        }

        /// <summary>
        /// Update
        /// </summary>
        public virtual async Task UpdateAsync(WarehouseProductRecord entity)
        {
            await _warehouseProductRecordRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Delete
        /// </summary>
        public virtual async Task DeleteAsync(WarehouseProductRecord entity)
        {
            await _warehouseProductRecordRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// Gets the records of a warehouse product
        /// </summary>
        /// <param name="warehouseProductId">Warehouse product identifier</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>Warehouse product records</returns>
        public virtual async Task<IPagedList<WarehouseProductRecord>> GetPagedListAsync(int warehouseProductId = 0,
            int pageIndex = 0,
            int pageSize = int.MaxValue,
            bool showUsable = true)
        {
            // The filter is an exact match: the default warehouseProductId of 0 does not mean all
            // products, it keeps only rows whose WarehouseProductId is 0.
            var query = _warehouseProductRecordRepository.Table.Where(c => c.WarehouseProductId == warehouseProductId);

            query = query.OrderByDescending(c => c.CreatedUtc); ;
            // The function ignores its input and returns the prepared query, so the filter and
            // ordering above are what gets paged; the default pageSize of int.MaxValue puts every
            // record on one page.
            return await _warehouseProductRecordRepository.GetAllPagedAsync(func => query, pageIndex, pageSize);
        }

        /// <summary>
        /// Get last pack note
        /// </summary>
        /// <returns>The latest record, or a new empty record if there is none.</returns>
        public virtual async Task<WarehouseProductRecord> GetLastPackNoteAsync()
        {
            // The highest Id is taken as the latest record. With an empty table a new unsaved
            // record is returned instead of null, so callers can read its properties without a
            // null check.
            return await _warehouseProductRecordRepository.Table.OrderByDescending(c => c.Id).FirstOrDefaultAsync() ?? new WarehouseProductRecord();
        }
        #endregion Methods
    }
}
