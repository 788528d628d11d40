using Ellevik.Core.Domain.Workflows;

namespace Ellevik.Services.Workflows;

public partial interface IWorkflowAttributeService
{
    #region Base

    /// <summary>
    /// 添加工作流属性
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(WorkflowAttribute entity);

    /// <summary>
    /// 修改工作流属性
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(WorkflowAttribute entity);

    /// <summary>
    /// 删除工作流属性
    /// </summary>
    /// <param name="entity">工作流属性</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(WorkflowAttribute entity);


    /// <summary>
    /// 通过编号获取工作流属性
    /// </summary>
    /// <param name="id">编号</param>
    /// <returns>任务线程</returns>
    Task<WorkflowAttribute> GetEntityByIdAsync(int id);

    /// <summary>
    /// 通过工作流编号获取工作流属性
    /// </summary>
    /// <param name="workflowId">工作流编号</param> 
    /// <returns>任务线程</returns>
    Task<IList<WorkflowAttribute>> GetListAsync(int workflowId);

    #endregion
}
