/*
 * Runs one scheduled task record and saves its start, end and success times back through the
 * schedule task service. ExecuteAsync first checks the enabled flag and the once-per-period rule,
 * then writes LastStartUtc before the work begins. It runs the class that CreateTask finds by the
 * record's type name and builds from the service provider, and it saves the record again after
 * success or failure.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.ScheduleTasks;
using Ellevik.Core.Infrastructure;
using Ellevik.Services.Logging;
using Microsoft.Extensions.DependencyInjection;

namespace Ellevik.Services.ScheduleTasks;

/// <summary>
/// 计划任务执行
/// </summary>
public partial class ScheduleTaskRunner : IScheduleTaskRunner
{
    #region Fields

    private readonly IScheduleTaskService _scheduleTaskService;
    private readonly ILogger _logger;
    private readonly IServiceProvider _serviceProvider;

    #endregion

    #region Ctor

    public ScheduleTaskRunner(IScheduleTaskService scheduleTaskService,
        ILogger logger,
        IServiceProvider serviceProvider)
    {
        _scheduleTaskService = scheduleTaskService;
        _logger = logger;
        _serviceProvider = serviceProvider;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// 按 ScheduleTask.Type（完整类型名，可带程序集名）找到任务类并创建实例
    /// </summary>
    protected virtual IScheduleTask CreateTask(ScheduleTask scheduleTask)
    {
        // For a value like "Ns.MyTask, MyAssembly" this keeps "Ns.MyTask", which the fallback
        // search compares to both the full and the short class name.
        var typeName = scheduleTask.Type?.Split(',')[0].Trim();
        var type = Type.GetType(scheduleTask.Type ?? string.Empty)
            ?? (Singleton<ITypeFinder>.Instance ?? new AppDomainTypeFinder()).FindClassesOfType<IScheduleTask>()
                .FirstOrDefault(t => t.FullName == typeName || t.Name == typeName)
            ?? throw new EllevikException($"计划任务“{scheduleTask.ScheduleTaskName}”的类型 {scheduleTask.Type} 不存在");

        // A type registered in the container is returned from it; otherwise an instance is built
        // with its constructor parameters filled from the provider.
        return (IScheduleTask)ActivatorUtilities.GetServiceOrCreateInstance(_serviceProvider, type);
    }

    #endregion

    #region Methods

    /// <summary>
    /// 执行计划任务
    /// </summary>
    /// <param name="scheduleTask">计划任务对象</param>
    /// <param name="forceRun">强制执行（未启用也执行）</param>
    /// <param name="throwException">出错时抛出异常</param>
    /// <param name="ensureRunOncePerPeriod">确保每个周期只执行一次</param>
    public virtual async Task ExecuteAsync(ScheduleTask scheduleTask, bool forceRun = false, bool throwException = false, bool ensureRunOncePerPeriod = true)
    {
        if (scheduleTask == null || (!scheduleTask.Enabled && !forceRun))
            return;

        //本周期内已开始过（留1秒误差给定时器）
        if (ensureRunOncePerPeriod && scheduleTask.LastStartUtc.HasValue
            && scheduleTask.LastStartUtc.Value.AddSeconds(scheduleTask.Seconds) > DateTime.UtcNow.AddSeconds(1))
            return;

        // With Seconds 3600, a call 3599.5 s after the last start passes the check above, because
        // 3600 is not greater than 3600.5; a call 1800 s after it returns early. The start is
        // saved before the task runs, so a run that throws still counts for this period.
        scheduleTask.LastStartUtc = DateTime.UtcNow;
        await _scheduleTaskService.UpdateTaskAsync(scheduleTask);

        try
        {
            await CreateTask(scheduleTask).ExecuteAsync();
            // LastSuccessUtc moves only here, so after failures it still holds the time of the
            // last good run.
            scheduleTask.LastEndUtc = scheduleTask.LastSuccessUtc = DateTime.UtcNow;
        }
        catch (Exception exc)
        {
            scheduleTask.LastEndUtc = DateTime.UtcNow;
            if (scheduleTask.StopOnError)
                scheduleTask.Enabled = false;

            await _logger.ErrorAsync($"计划任务“{scheduleTask.ScheduleTaskName}”执行出错：{exc.Message}", exc);
            if (throwException)
            {
                // The rethrow skips the save at the end, so the failed end time and any disabled
                // flag are written here first.
                await _scheduleTaskService.UpdateTaskAsync(scheduleTask);
                throw;
            }
        }

        await _scheduleTaskService.UpdateTaskAsync(scheduleTask);
    }

    #endregion
}
