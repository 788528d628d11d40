namespace Ellevik.Api.Models.Workflows;

/// <summary>
/// 审批模型
/// </summary>
public record AuditModel
{
    /// <summary>
    /// 流程Gid
    /// </summary>
    public string WorkflowApprovalGid { get; set; }
    
    /// <summary>
    /// 审批人Id
    /// </summary>
    public int WorkflowApprovalUserId { get; set; }
    
    /// <summary>
    /// 审批结果
    /// </summary>
    public int WorkflowAuditStatusId { get; set; }

    /// <summary>
    /// 审批意见
    /// </summary>
    public string AuditRemark { get; set; }
    
}
