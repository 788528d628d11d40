/*
 * Declares order model builders and order operations. These cover preparing the order, list,
 * filter, picture, detail and overview models, submitting an order model, and per-order-product
 * actions keyed by ids. The Prepare methods take a model instance and return a task of that model
 * type, so callers use the returned model.
 */
using Ellevik.Api.Framework;
using Ellevik.Api.Models.Orders;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Api.Factories;

public interface IOrderModelFactory
{
    /// <summary>
    /// 准备订单信息
    /// </summary>
    /// <param name="contractGid"></param>
    /// <param name="model"></param>
    /// <param name="order"></param>
    /// <returns></returns>
    Task<OrderModel> PrepareOrderModelAsync(string contractGid, OrderModel model, Order order);

    /// <summary>
    /// 提交订单
    /// </summary>
    /// <param name="model"></param>
    /// <param name="method"></param>
    /// <returns></returns>
    Task<OrderModel> PostOrderModelAsync(OrderModel model, SubmitMethod method = SubmitMethod.Submit);

    Task<OrderListPreModel> PrepareOrderListPreModelAsync(OrderListPreModel orderListPreModel);

    Task<OrderPagedListModel> PrepareOrderPagedListModelAsync(OrderPagedListModel model, IPagedList<Order> orderList);

    Task<OrderDetailModel> PrepareOrderDetailModelAsync(OrderDetailModel model, Order order);

    Task<OrderFilterModel> PrepareOrderFilterModelAsync(OrderFilterModel model);

    /// <summary>
    /// Unlike the other Prepare methods, this takes the order as a GID string rather than as an
    /// entity.
    /// </summary>
    Task<OrderPictureModel> PrepareOrderPictureModelAsync(string orderGid, OrderPictureModel model);

    Task CopyOrderProductAsync(int orderId, int orderProductId);

    /// <summary>
    /// This method and the next take an order product id and a product id, in that order; swapping
    /// the two ints would still compile.
    /// </summary>
    Task InsertOrUpdateOrderProductAttributeValueAsync(int orderProductId, int productId);

    Task InsertOrUpdateOrderProductBomAsync(int orderProductId, int productId);

    Task<string> GetOrderTypeNameAsync(int type);

    /// <summary>
    /// 刷新订单成本
    /// </summary>
    /// <param name="orderId"></param>
    /// <returns></returns>
    Task RefreshOrderCostAsync(int orderId);

    /// <summary>
    /// 设置订单审核通过
    /// </summary>
    /// <returns></returns>
    Task SetOrderProductAuditedAsync(int orderId);

    Task<bool> CheckShellNoAsync(Product product);

    Task<OrderOverviewModel> PrepareOrderOverviewModelAsync(OrderOverviewModel model, Order order);
}
