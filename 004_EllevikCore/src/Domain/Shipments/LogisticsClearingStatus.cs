using System.ComponentModel;

namespace Ellevik.Core.Domain.Shipments;

/// <summary>
/// 物流结算（付款申请）状态
/// </summary>
public enum LogisticsClearingStatus
{
    /// <summary>
    /// 未清关（未申请）
    /// </summary>
    [Description("未申请")]
    NotClearance = 0,

    /// <summary>
    /// 待清关（未审核）
    /// </summary>
    [Description("未审核")]
    PendingClearance = 10,

    /// <summary>
    /// 待审批（审核中）
    /// </summary>
    [Description("审核中")]
    WorkflowSubmit = 20,

    /// <summary>
    /// 草稿（审核失败退回）
    /// </summary>
    [Description("审核失败")]
    草稿 = 30,

    /// <summary>
    /// 审批通过（审核结束）
    /// </summary>
    [Description("审核结束")]
    WorkflowAllow = 40
}
