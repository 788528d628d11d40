using System;

namespace Ellevik.Core.Domain.Shipments;

/// <summary>
/// 装柜商品
/// </summary>
public partial class LogisticsContainerProduct : BaseEntity
{
    /// <summary>
    /// 装柜
    /// </summary>
    public int LogisticsContainerId { get; set; }

    /// <summary>
    /// 物流
    /// </summary>
    public int LogisticsId { get; set; }

    /// <summary>
    /// 订单商品
    /// </summary>
    public int OrderProductId { get; set; }

    /// <summary>
    /// 计划数量
    /// </summary>
    public decimal Quantity { get; set; }

    /// <summary>
    /// 实发数量
    /// </summary>
    public decimal ShippedQuantity { get; set; }

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// 实际出货时间
    /// </summary>
    public DateTime? ActualGoOutTime { get; set; }
}
