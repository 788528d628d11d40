using Ellevik.Core.Domain.Workflows;

namespace Ellevik.Services.Workflows;

public partial interface IWorkflowPredefinedApprovalService
{
    #region Base

    /// <summary>
    /// 添加工作流预定义审批人
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(WorkflowPredefinedApproval entity);

    /// <summary>
    /// 修改工作流预定义审批人
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(WorkflowPredefinedApproval entity);

    /// <summary>
    /// 删除工作流预定义审批人
    /// </summary>
    /// <param name="entity">工作流预定义审批人</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(WorkflowPredefinedApproval entity);

    /// <summary>
    /// 获取工作流预定义审批人
    /// </summary>
    /// <param name="id">id</param>
    /// <returns>任务线程</returns>
    Task<WorkflowPredefinedApproval> GetEntityByIdAsync(int id);

    /// <summary>
    /// 通过工作流编号获取工作流预定义审批人列表
    /// </summary>
    /// <param name="workflowId">工作流编号</param>
    /// <returns>任务线程</returns>
    Task<IList<WorkflowPredefinedApproval>> GetListAsync(int workflowId);

    #endregion
}
