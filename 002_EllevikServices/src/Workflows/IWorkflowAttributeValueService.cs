using Ellevik.Core.Domain.Workflows;

namespace Ellevik.Services.Workflows;

public partial interface IWorkflowAttributeValueService
{
    #region Base

    /// <summary>
    /// 添加工作流属性值
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(WorkflowAttributeValue entity);

    /// <summary>
        /// 修改工作流属性值
        /// </summary>
        /// <param name="entity">实体类</param>
        /// <returns>任务线程</returns>
    Task UpdateAsync(WorkflowAttributeValue entity);

    /// <summary>
    /// 删除工作流属性值
    /// </summary>
    /// <param name="entity">工作流属性值</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(WorkflowAttributeValue entity);


    /// <summary>
    /// 通过编号获取工作流属性值
    /// </summary>
    /// <param name="id">编号</param>
    /// <returns>任务线程</returns>
    Task<WorkflowAttributeValue> GetEntityByIdAsync(int id);

    /// <summary>
    /// 获取工作流属性值列表
    /// </summary>
    /// <returns>任务线程</returns>
    Task<IList<WorkflowAttributeValue>> GetListAsync();

    /// <summary>
    /// 通过属性编号获取工作流属性值列表
    /// </summary>
    /// <param name="attributeId">属性编号</param> 
    /// <returns>任务线程</returns>
    Task<IList<WorkflowAttributeValue>> GetListAsync(int attributeId);

    #endregion
}
