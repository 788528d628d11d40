using System.ComponentModel;

namespace Ellevik.Core.Domain.Workflows;

/// <summary>
/// 审核状态
/// </summary>
public enum WorkflowAuditStatus
{
    /// <summary>
    /// 未读（仅用于查询）
    /// </summary>
    [Description("未读")]
    Requested = 1,

    /// <summary>
    /// 待审批
    /// </summary>
    [Description("待审批")]
    Pending = 10,

    /// <summary>
    /// 通过
    /// </summary>
    [Description("通过")]
    Passed = 20,

    /// <summary>
    /// 驳回
    /// </summary>
    [Description("驳回")]
    Rejected = 30,

    /// <summary>
    /// 已撤销
    /// </summary>
    [Description("已撤销")]
    Canceled = 99
}
