/*
 * Declares asynchronous access to Order entities. It covers single and batch updates, and
 * single-order lookup by id, Guid, order number or out_trade_no. It also has filtered and paged
 * lists and a few order-level operations. Most filters are optional parameters with null, empty or
 * zero defaults, so callers pass only the ones they need. The paged query sorts by
 * SortType.CreatedOnDesc unless told otherwise.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Orders;

namespace Ellevik.Services.Orders;

/// <summary>
/// Order service interface
/// </summary>
public interface IOrderService
{
    Task InsertAsync(Order entity);

    Task UpdateAsync(Order entity);

    Task UpdateAsync(IList<Order> entities);

    Task DeleteAsync(Order entity);

    Task<Order> GetEntityByIdAsync(int id);

    Task<Order> GetOrderByGuidAsync(Guid orderGuid);

    Task<Order> GetOrderByOrderNoAsync(string orderNo);

    /// <summary>
    /// Every filter is optional: arrays default to null, strings to empty, and the default sort is
    /// SortType.CreatedOnDesc.
    /// </summary>
    Task<IPagedList<Order>> GetPagedListAsync(
        int[] userinfoIds = null, int[] productCategoryIds = null, int[] orderStatuss = null,
        int customerId = 0,
        string searchText = "", string filterStr = "",
        int pageIndex = 0, int pageSize = int.MaxValue, SortType sortType = SortType.CreatedOnDesc);

    /// <summary>
    /// GetListAsync and GetList2Async have the same parameters, so only the name tells them apart.
    /// Both take nullable start and end dates.
    /// </summary>
    Task<IList<Order>> GetListAsync(int[] userinfoIds = null, int[] contractStatusIds = null,
        DateTime? startDateUtc = null, DateTime? endDateUtc = null);

    Task<IList<Order>> GetList2Async(int[] userinfoIds = null, int[] contractStatusIds = null,
        DateTime? startDateUtc = null, DateTime? endDateUtc = null);

    Task<IList<Order>> GetWaitPurchaseListAsync(int supplierId);

    /// <summary>
    ///     获取合同订单列表
    /// </summary>
    /// <param name="contractId"></param>
    /// <returns></returns>
    Task<IList<Order>> GetListByContractIdAsync(int contractId, string orderBy = "asc");

    Task<IList<Order>> GetListByCustomerIdAsync(int customerId);

    /// <summary>
    /// Returns a concrete List rather than IList, as does ImportExcelListAsync.
    /// </summary>
    Task<List<Order>> FindOrderListAsync(string RealName);

    /// <summary>
    /// Takes its date bounds as strings, not DateTime, alongside optional name, mobile and baby
    /// filters that default to empty.
    /// </summary>
    Task<List<Order>> ImportExcelListAsync(int[] Ids, int[] productId = null, string startDate = "",
        string endDate = "", string realname = "", string mobile = "", string babyname = "", string babyage = "");

    /// <summary>
    ///     获取某个产品提车数量
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="userinfoId"></param>
    /// <param name="startDate"></param>
    /// <param name="endDate"></param>
    /// <returns></returns>
    Task<int> GetReserveNumberAsync(int productId, int userinfoId = 0, DateTime? startDate = null,
        DateTime? endDate = null, bool IsSuccessPay = false);

    /// <summary>
    /// Looks an order up by an external trade number string instead of its own id or order number.
    /// </summary>
    Task<Order> GetModelFromOutTradeNoAsync(string out_trade_no);
    /// <summary>
    /// Takes an optional firstLetter string, empty by default, and returns the new order number as
    /// a string.
    /// </summary>
    Task<string> GenerateNewOrderNoAsync(string firstLetter = "");
    /// <summary>
    /// This and CompletedOrderAsync take only an order id and return a bare Task, so callers reread
    /// the order to see the result.
    /// </summary>
    Task CalculateOrderTotalAsync(int orderId);
    Task CompletedOrderAsync(int orderId);
}
