using Ellevik.Api.Framework;
using Ellevik.Api.Models.Orders;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Api.Factories;

/// <summary>
/// Order product models. The pallet-number variant is filled from a product, not from an order
/// product. Attribute values come back keyed by name with object values. Posting defaults to
/// SubmitMethod.Submit and returns a bool result.
/// </summary>
public interface IOrderProductModelFactory
{
    /// <summary>
    /// 准备产品模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="orderProduct"></param>
    /// <returns></returns>
    Task<OrderProductModel> PrepareOrderProductModelAsync(OrderProductModel model, OrderProduct orderProduct);

    /// <summary>
    /// 准备带托盘号的产品模型
    /// </summary>
    /// <param name="product"></param>
    /// <returns></returns>
    Task<OrderProductModel> PrepareWithPalletNumberAsync(OrderProductModel model, Product product);

    /// <summary>
    /// 获取订单产品属性值
    /// </summary>
    /// <param name="orderProductId"></param>
    /// <returns></returns>
    Task<Dictionary<string, object>> GetOrderProductAttributeValueParaInfoAsync(int orderProductId);

    /// <summary>
    /// 提交订单产品
    /// </summary>
    /// <param name="model"></param>
    /// <param name="submitMethod"></param>
    /// <returns></returns>
    Task<bool> PostOrderProductModelAsync(OrderProductModel model,
        SubmitMethod submitMethod = SubmitMethod.Submit);
}
