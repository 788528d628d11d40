using Ellevik.Core;
using Ellevik.Core.Domain.Workflows;

namespace Ellevik.Services.Workflows;

public partial interface IWorkflowApprovalService
{
    #region Base

    /// <summary>
    /// 添加工作流审批
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(WorkflowApproval entity);

    /// <summary>
    /// 修改工作流审批
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(WorkflowApproval entity);

    /// <summary>
    /// 删除工作流审批
    /// </summary>
    /// <param name="entity">工作流审批</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(WorkflowApproval entity);

    /// <summary>
    /// 通过编号获取工作流审批
    /// </summary>
    /// <param name="id">编号</param>
    /// <returns>任务线程</returns>
    Task<WorkflowApproval> GetEntityByIdAsync(int id);

    /// <summary>
    ///  通过guid获取工作流审批
    /// </summary>
    /// <param name="workflowApprovalGuid">guid</param>
    /// <returns>任务线程</returns>
    Task<WorkflowApproval> GetWorkflowApprovalByGuidAsync(Guid workflowApprovalGuid);

    /// <summary>
    /// 分页查询工作流审批
    /// </summary>
    /// <param name="userinfoId">用户编号</param>
    /// <param name="searchText">搜索关键词</param>
    /// <param name="pageIndex">当前页</param>
    /// <param name="pageSize">每页显示数量</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<WorkflowApproval>> GetPageListByUserinfoIdAsync(int userinfoId, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue);

    /// <summary>
    /// 分页获取审批
    /// </summary>
    /// <param name="userinfoId">提交人</param>
    /// <param name="workflowStatusId">工作流状态（0全部,1未审批,2审批中,3同意,4不同意,5被打回）</param>
    /// <param name="searchText">搜索关键词</param>
    /// <param name="pageIndex">当前页</param>
    /// <param name="pageSize">每页显示数量</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<WorkflowApproval>> GetPagedListAsync(int userinfoId, int workflowStatusId = 0, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue);

    /// <summary>
    /// 获取此id工作流实体的所有审批记录
    /// </summary>
    /// <param name="workflowId">工作流编号</param>
    /// <param name="entityId">实体编号，如collect表misssingDocument表等的id主键</param>
    /// <returns></returns>
    Task<IList<WorkflowApproval>> GetListByWorkflowIdAsync(int workflowId, int entityId);
    #endregion
}
