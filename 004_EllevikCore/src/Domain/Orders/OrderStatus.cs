using System.ComponentModel;

namespace Ellevik.Core.Domain.Orders;

/// <summary>
/// 订单状态
/// </summary>
public enum OrderStatus
{
    /// <summary>
    /// 未下单
    /// </summary>
    [Description("未下单")]
    Enquiry = 10,

    /// <summary>
    /// 审核中
    /// </summary>
    [Description("审核中")]
    Submitted = 20,

    /// <summary>
    /// 订单待执行
    /// </summary>
    [Description("订单待执行")]
    订单待执行 = 30,

    /// <summary>
    /// 执行中
    /// </summary>
    [Description("执行中")]
    Executing = 40,

    /// <summary>
    /// 生产计划中
    /// </summary>
    [Description("生产计划中")]
    ProductionPlan = 41,

    /// <summary>
    /// 外购生产中
    /// </summary>
    [Description("外购生产中")]
    Manufacturing = 50,

    /// <summary>
    /// 生产中
    /// </summary>
    [Description("生产中")]
    Producing = 51,

    /// <summary>
    /// 确定交期
    /// </summary>
    [Description("确定交期")]
    DeterminingDeliveryTime = 60,

    /// <summary>
    /// 待发货
    /// </summary>
    [Description("待发货")]
    CompletedProductionCollectingAndAwaitingProductAllocation = 61,

    /// <summary>
    /// 部分发货
    /// </summary>
    [Description("部分发货")]
    PartiallyShippedGoods = 70,

    /// <summary>
    /// 全部发货
    /// </summary>
    [Description("全部发货")]
    FullyShippedGoods = 71,

    /// <summary>
    /// 已完成
    /// </summary>
    [Description("已完成")]
    Completed = 80,
}
