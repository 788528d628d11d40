using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Orders;

namespace Ellevik.Services.Orders;

/// <summary>
/// Order product record service interface
/// </summary>
public interface IOrderProductRecordService
{
    /// <summary>
    /// Inserts an order product record
    /// </summary>
    /// <param name="orderProductRecord">Order product record</param>
    Task InsertOrderProductRecordAsync(OrderProductRecord orderProductRecord);

    /// <summary>
    /// Updates the order product record
    /// </summary>
    /// <param name="orderProductRecord">Order product record</param>
    Task UpdateOrderProductRecordAsync(OrderProductRecord orderProductRecord);

    /// <summary>
    /// Deletes a order product record
    /// </summary>
    Task DeleteOrderProductRecordAsync(OrderProductRecord orderProductRecord);

    /// <summary>
    /// Batch counterpart of DeleteOrderProductRecordAsync, under a shorter name.
    /// </summary>
    Task DeleteAsync(IList<OrderProductRecord> orderProductRecords);

    /// <summary>
    /// Gets an order product record by order product record identifier
    /// </summary>
    /// <param name="orderProductRecordId">Order product record identifier</param>
    /// <returns>Order product record</returns>
    Task<OrderProductRecord> GetOrderProductRecordByIdAsync(int orderProductRecordId);

    /// <summary>
    /// Writes one string value under a key for an order product; a language id must always be
    /// supplied with it.
    /// </summary>
    Task SaveOrderProductRecordAsync(int orderProductId, string key, string value, int languageId);

    /// <summary>
    /// Gets order product records
    /// </summary>
    ///<param name="orderProductId"></param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="getOnlyTotalCount">
    /// A value in indicating whether you want to load only total number of records.Set to "true" if you don't want to load data from database
    /// </param>
    /// <returns>Order product record collection</returns>
    Task<IPagedList<OrderProductRecord>> GetPagedListAsync(int orderProductId,
        int pageIndex = 0, int pageSize = int.MaxValue, bool getOnlyTotalCount = false, bool includeDeleted = false);

    /// <summary>
    /// Takes key before original_key; both are strings, so a call with the two swapped still
    /// compiles.
    /// </summary>
    Task UpdateKeysAsync(string key, string original_key);

    /// <summary>
    /// Returns the value stored under key for one order product as a string.
    /// </summary>
    Task<string> GetValueAsync(int orderProductId, string key);
}
