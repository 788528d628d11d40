using Ellevik.Core;
using Ellevik.Core.Domain.Workflows;

namespace Ellevik.Services.Workflows;

public partial interface IWorkflowApprovalUserService
{
    #region Base

    /// <summary>
    /// 添加工作流审批用户
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(WorkflowApprovalUser entity);

    /// <summary>
    /// 修改工作流审批用户
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(WorkflowApprovalUser entity);

    /// <summary>
    /// 删除工作流审批用户
    /// </summary>
    /// <param name="entity">工作流审批用户</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(WorkflowApprovalUser entity);

    /// <summary>
    /// 通过编号获取工作流审批用户
    /// </summary>
    /// <param name="id">编号</param>
    /// <returns>任务线程</returns>
    Task<WorkflowApprovalUser> GetEntityByIdAsync(int id);


    /// <summary>
    /// 通过工作流审批编号获取工作流审批用户列表
    /// </summary>
    /// <param name="workflowApprovalId">工作流审批编号</param>
    /// <returns>任务线程</returns>
    Task<IList<WorkflowApprovalUser>> GetListAsync(int workflowApprovalId);

    /// <summary>
    /// 通过用户编号获取工作流审批用户未读列表
    /// </summary>
    /// <param name="userinfoId">用户编号</param>
    /// <returns>任务线程</returns>
    Task<IList<WorkflowApprovalUser>> GetUnreadListByUserinfoIdAsync(int userinfoId);

    /// <summary>
    /// 分页获取待办审批
    /// </summary>
    /// <param name="userinfoId">审批人</param>
    /// <param name="workflowStatusId">工作流状态（0全部,1未审批,2审批中,3同意,4不同意,5被打回）</param>
    /// <param name="showInactive">显示无效分配</param>
    /// <param name="searchText">搜索关键词</param>
    /// <param name="pageIndex">当前页</param>
    /// <param name="pageSize">每页显示数量</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<WorkflowApprovalUser>> GetPageListByUserinfoIdAsync(int userinfoId, int workflowStatusId = 0, bool showInactive = false, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue);

    #endregion
}
