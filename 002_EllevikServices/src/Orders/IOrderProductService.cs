/*
 * Declares asynchronous access to OrderProduct entities. It covers single and batch updates, and
 * lookups by id, id array, order, orders or contract. It also has paged listing and sales queries
 * bounded by store and date range. Paged methods default to page index 0 with int.MaxValue as page
 * size. Callers get one large page unless they pass a size.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Orders;

namespace Ellevik.Services.Orders;

public interface IOrderProductService
{
    Task InsertAsync(OrderProduct entity);

    Task UpdateAsync(OrderProduct entity);

    Task UpdateAsync(IList<OrderProduct> entities);

    Task DeleteAsync(OrderProduct entity);

    Task<OrderProduct> GetEntityByIdAsync(int id);

    Task<IList<OrderProduct>> GetListAsync(int[] orderProductIds);

    Task<IPagedList<OrderProduct>> GetPagedListAsync(int orderId, int pageIndex = 0,
        int pageSize = int.MaxValue, bool showHidden = false, bool onlyUnshiped = false);

    /// <summary>
    ///     获取订单产品列表
    /// </summary>
    /// <param name="contractId"></param>
    /// <param name="includeGift"></param>
    /// <returns></returns>
    Task<IList<OrderProduct>> GetListByContractIdAsync(int contractId, bool includeGift = false);

    /// <summary>
    /// The two order-based lookups differ only in taking one order id or an array of them.
    /// </summary>
    Task<IList<OrderProduct>> GetListByOrderIdAsync(int orderId);
    Task<IList<OrderProduct>> GetListByOrderIdsAsync(int[] orderIds);

    /// <summary>
    /// Adds optional sales ids (null by default), search text (empty by default) and includeGift
    /// (false) to the store and date range.
    /// </summary>
    Task<IPagedList<OrderProduct>> GetSalesListAsync(int storeId, DateTime startDate, DateTime endDate,
        int[] salesIds = null, int pageIndex = 0, int pageSize = int.MaxValue, bool includeGift = false, string searchText = "");

    /// <summary>
    /// Returns a single decimal total rather than rows. productCategoryId and salesId default to 0.
    /// </summary>
    Task<decimal> GetSalesOrderAmountAsync(int storeId, DateTime startDate, DateTime endDate,
        int productCategoryId = 0, int salesId = 0, bool includeGift = false);

    /// <summary>
    /// Takes both an order product id and a product id and returns a bare Task.
    /// </summary>
    Task TraverseSaveOrderProductRecordAsync(int orderProductId, int productId);
    Task<OrderProduct> GetOrderProductAsync2(int productId);
}
