using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.ScheduleTasks;

namespace Ellevik.Services.ScheduleTasks;

/// <summary>
/// 计划任务服务
/// </summary>
public partial interface IScheduleTaskService
{
    /// <summary>
    /// 获取全部计划任务（showHidden 为 false 时只取已启用的）
    /// </summary>
    Task<IList<ScheduleTask>> GetAllTasksAsync(bool showHidden = false);

    /// <summary>
    /// 按Id获取计划任务
    /// </summary>
    Task<ScheduleTask> GetTaskByIdAsync(int taskId);

    /// <summary>
    /// 按类型名获取计划任务
    /// </summary>
    Task<ScheduleTask> GetTaskByTypeAsync(string type);

    /// <summary>
    /// 更新计划任务
    /// </summary>
    Task UpdateTaskAsync(ScheduleTask task);
}
