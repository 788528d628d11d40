using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Shipments;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Api.Factories;

/// <summary>
/// Container loading work for a logistics record. It reads a container's order products, builds
/// their table header, and updates shipped quantities and the order status of products in a
/// container. The flags narrow the product list to shipped or completely shipped items and default
/// to false.
/// </summary>
public interface ILogisticsContainerFactory
{
    /// <summary>
    /// 准备装车产品模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="logistics"></param>
    /// <returns></returns>
    Task<LogisticsContainerProductModel> PrepareLoadingContainerProductModelAsync(LogisticsContainerProductModel model,
        Logistics logistics);

    /// <summary>
    /// 根据合同获取柜内产品
    /// </summary>
    /// <param name="logistics"></param>
    /// <param name="logisticsContainerId"></param>
    /// <param name="onlyDisplayShipped"></param>
    /// <returns></returns>
    Task<IList<LogisticsContainerProductListModel>> GetContainerOrderProductByContractIdAsync(Logistics logistics,
        int logisticsContainerId, bool onlyDisplayShipped = false, bool onlyCompleteShipped = false);

    /// <summary>
    /// Second variant with the same parameters and defaults as
    /// GetContainerOrderProductByContractIdAsync.
    /// </summary>
    Task<IList<LogisticsContainerProductListModel>> GetContainerOrderProductByContractIdAsync2(Logistics logistics,
        int logisticsContainerId, bool onlyDisplayShipped = false, bool onlyCompleteShipped = false);

    /// <summary>
    /// 准备柜内产品列表头部模型
    /// </summary>
    /// <returns></returns>
    Task<IList<TableOptionsModel>> PrepareContainerProductListHeadModelAsync(bool onlyDisplayShipped = false);

    /// <summary>
    /// 设置订单已装车数量
    /// </summary>
    /// <param name="logistics"></param>
    /// <returns></returns>
    Task SetOrderProductShippedQuantityAsync(Logistics logistics);

    /// <summary>
    /// 设置柜内物流订单内产品状态
    /// </summary>
    /// <param name="logisticsContainerId"></param>
    /// <returns></returns>
    Task SetLogisticsOrderStatusAsync(int logisticsContainerId);

    /// <summary>
    /// 设置柜内物流订单内产品已完结状态
    /// </summary>
    /// <param name="logisticsContainerId"></param>
    /// <returns></returns>
    Task SetCompletedLogisticsOrderStatusAsync(int logisticsContainerId);
}
