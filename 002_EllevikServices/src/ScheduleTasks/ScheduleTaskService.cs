/*
 * Reads and updates schedule task records through a single repository. The enabled filter and the
 * ordering are applied inside the query function handed to the repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.ScheduleTasks;
using Ellevik.Data;

namespace Ellevik.Services.ScheduleTasks;

/// <summary>
/// 计划任务服务
/// </summary>
public partial class ScheduleTaskService : IScheduleTaskService
{
    #region Fields

    private readonly IRepository<ScheduleTask> _taskRepository;

    #endregion

    #region Ctor

    public ScheduleTaskService(IRepository<ScheduleTask> taskRepository)
    {
        _taskRepository = taskRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 获取全部计划任务（showHidden 为 false 时只取已启用的）
    /// </summary>
    public virtual async Task<IList<ScheduleTask>> GetAllTasksAsync(bool showHidden = false)
    {
        return await _taskRepository.GetAllAsync(query =>
        {
            if (!showHidden)
                query = query.Where(t => t.Enabled);

            // Longest intervals come first, and Id breaks ties so the order is the same between
            // calls.
            return query.OrderByDescending(t => t.Seconds).ThenBy(t => t.Id);
        });
    }

    /// <summary>
    /// 按Id获取计划任务
    /// </summary>
    public virtual async Task<ScheduleTask> GetTaskByIdAsync(int taskId)
    {
        return await _taskRepository.GetByIdAsync(taskId);
    }

    /// <summary>
    /// 按类型名获取计划任务
    /// </summary>
    public virtual async Task<ScheduleTask> GetTaskByTypeAsync(string type)
    {
        // A blank or null type name returns null without querying. Otherwise the match is exact,
        // and the lowest Id wins when several records share a type.
        if (string.IsNullOrWhiteSpace(type))
            return null;

        return await _taskRepository.Table.Where(t => t.Type == type).OrderBy(t => t.Id).FirstOrDefaultAsync();
    }

    /// <summary>
    /// 更新计划任务
    /// </summary>
    public virtual async Task UpdateTaskAsync(ScheduleTask task)
    {
        await _taskRepository.UpdateAsync(task, false);
    }

    #endregion
}
