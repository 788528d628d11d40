using System.ComponentModel;

namespace Ellevik.Core.Domain.Purchases;

/// <summary>
/// 采购状态
/// </summary>
public enum PurchaseStatus
{
    /// <summary>
    /// 待采购
    /// </summary>
    [Description("待采购")]
    ToBePurchased = 10,

    /// <summary>
    /// 采购中
    /// </summary>
    [Description("采购中")]
    Committed = 20,

    /// <summary>
    /// 部分入库
    /// </summary>
    [Description("部分入库")]
    PartReturned = 30,

    /// <summary>
    /// 已完成
    /// </summary>
    [Description("已完成")]
    Completed = 40
}
