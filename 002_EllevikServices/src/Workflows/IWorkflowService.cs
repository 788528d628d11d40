using Ellevik.Core;
using Ellevik.Core.Domain.Workflows;

namespace Ellevik.Services.Workflows;

public partial interface IWorkflowService
{
    #region Base

    /// <summary>
    /// 添加工作流
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task InsertAsync(Workflow entity);

    /// <summary>
    /// 修改工作流
    /// </summary>
    /// <param name="entity">实体类</param>
    /// <returns>任务线程</returns>
    Task UpdateAsync(Workflow entity);

    /// <summary>
    /// 删除工作流
    /// </summary>
    /// <param name="entity">工作流</param>
    /// <returns>任务线程</returns>
    Task DeleteAsync(Workflow entity);

    /// <summary>
    /// 获取工作流
    /// </summary>
    /// <param name="id">工作流编号</param>
    /// <returns>任务线程</returns>
    Task<Workflow> GetEntityByIdAsync(int id);


    /// <summary>
    /// 分页获取工作流
    /// </summary>
    /// <param name="pageIndex">当前页</param> 
    /// <param name="pageSize">每页显示数量</param> 
    /// <param name="showHidden">显示隐藏</param>
    /// <returns>任务线程</returns>
    Task<IPagedList<Workflow>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false);

    /// <summary>
    /// 获取工作流列表
    /// </summary>
    /// <returns>任务线程</returns>
    Task<IList<Workflow>> GetListAsync(bool showSystemWorkFlow = false);

    #endregion
}
