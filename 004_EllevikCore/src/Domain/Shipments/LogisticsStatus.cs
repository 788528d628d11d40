using System.ComponentModel;

namespace Ellevik.Core.Domain.Shipments;

/// <summary>
/// 物流状态
/// </summary>
public enum LogisticsStatus
{
    /// <summary>
    /// 待安排
    /// </summary>
    [Description("待安排")]
    WaitingForCollectGoods = 10,

    /// <summary>
    /// 待装柜
    /// </summary>
    [Description("待装柜")]
    WaitingForLoading = 20,

    /// <summary>
    /// 待报关
    /// </summary>
    [Description("待报关")]
    PendingClearance = 30,

    /// <summary>
    /// 已报关
    /// </summary>
    [Description("已报关")]
    Cleared = 40,

    /// <summary>
    /// 已出库
    /// </summary>
    [Description("已出库")]
    Outbounded = 50,

    /// <summary>
    /// 已发货
    /// </summary>
    [Description("已发货")]
    Shipped = 60,

    /// <summary>
    /// 提单录入
    /// </summary>
    [Description("提单录入")]
    WaitingForBillOfLadingGen = 70,

    /// <summary>
    /// 待收货
    /// </summary>
    [Description("待收货")]
    PendingReceipt = 80,

    /// <summary>
    /// 已到港
    /// </summary>
    [Description("已到港")]
    Arrived = 90,

    /// <summary>
    /// 已完成
    /// </summary>
    [Description("已完成")]
    Completed = 100
}
