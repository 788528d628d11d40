namespace Ellevik.Core.Domain.Workflows;

/// <summary>
/// 工作流预定义处理人
/// </summary>
public partial class WorkflowPredefinedApproval : BaseEntity
{
    /// <summary>
    /// 工作流标识
    /// </summary>
    public int WorkflowId { get; set; }

    /// <summary>
    /// 处理人标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 角色标识
    /// </summary>
    public int RoleId { get; set; }

    /// <summary>
    /// 步骤序号
    /// </summary>
    public int StepNumber { get; set; }
}
