using System;

namespace Ellevik.Core.Domain.Workflows;

/// <summary>
/// 审批步骤（审批人）
/// </summary>
public partial class WorkflowApprovalUser : BaseEntity
{
    /// <summary>
    /// 审批申请标识
    /// </summary>
    public int WorkflowApprovalId { get; set; }

    /// <summary>
    /// 审批人标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 步骤序号
    /// </summary>
    public int StepNumber { get; set; }

    /// <summary>
    /// 审核状态标识
    /// </summary>
    public int WorkflowAuditStatusId { get; set; }

    /// <summary>
    /// 审核状态
    /// </summary>
    public WorkflowAuditStatus WorkflowAuditStatus
    {
        get => (WorkflowAuditStatus)WorkflowAuditStatusId;
        set => WorkflowAuditStatusId = (int)value;
    }

    /// <summary>
    /// 审核意见
    /// </summary>
    public string AuditRemark { get; set; }

    /// <summary>
    /// 审核时间（UTC）
    /// </summary>
    public DateTime? AuditTimeOnUtc { get; set; }

    /// <summary>
    /// 是否已读
    /// </summary>
    public bool Read { get; set; }

    /// <summary>
    /// 阅读时间（UTC）
    /// </summary>
    public DateTime? ReadTimeOnUtc { get; set; }

    /// <summary>
    /// 是否当前步骤
    /// </summary>
    public bool Active { get; set; }
}
