/*
 * Runs enabled schedule tasks in-process on timers. InitializeAsync loads the id and interval of
 * each enabled task with a positive interval, StartScheduler creates one repeating timer per
 * loaded task, and StopScheduler disposes them. Each tick reloads the task in a fresh scope and
 * hands it to the runner, while the running map keeps a task from overlapping itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ellevik.Data;
using Microsoft.Extensions.DependencyInjection;

namespace Ellevik.Services.ScheduleTasks;

/// <summary>
/// 任务调度器：进程内按各任务的间隔秒数用定时器执行
/// </summary>
public partial class TaskScheduler : ITaskScheduler
{
    #region Fields

    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly List<(int Id, int Seconds)> _tasks = new();
    private readonly List<Timer> _timers = new();
    private readonly ConcurrentDictionary<int, bool> _running = new();

    #endregion

    #region Ctor

    public TaskScheduler(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// 在新的依赖注入范围内重新读取任务并执行（上一次未结束时跳过）
    /// </summary>
    protected virtual async Task RunTaskAsync(int taskId)
    {
        // If the previous tick for this task is still running, TryAdd fails and this tick is
        // dropped. The finally block frees the id even when the run throws.
        if (!_running.TryAdd(taskId, true))
            return;

        try
        {
            // Services come from a scope that is disposed after the run. The task is re-read each
            // tick so that edits such as disabling it take effect; if the lookup returns null, the
            // runner returns at once.
            using var scope = _serviceScopeFactory.CreateScope();
            var scheduleTask = await scope.ServiceProvider.GetRequiredService<IScheduleTaskService>().GetTaskByIdAsync(taskId);
            await scope.ServiceProvider.GetRequiredService<IScheduleTaskRunner>().ExecuteAsync(scheduleTask);
        }
        finally
        {
            _running.TryRemove(taskId, out _);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// 初始化任务调度器：读取已启用的任务
    /// </summary>
    public virtual async Task InitializeAsync()
    {
        _tasks.Clear();
        // Without an installed database the list stays empty, so StartScheduler creates no timers.
        if (!DataSettingsManager.IsDatabaseInstalled())
            return;

        using var scope = _serviceScopeFactory.CreateScope();
        var tasks = await scope.ServiceProvider.GetRequiredService<IScheduleTaskService>().GetAllTasksAsync();
        _tasks.AddRange(tasks.Where(t => t.Seconds > 0).Select(t => (t.Id, t.Seconds)));
    }

    /// <summary>
    /// 开始任务调度
    /// </summary>
    public virtual void StartScheduler()
    {
        foreach (var (id, seconds) in _tasks)
        {
            var interval = TimeSpan.FromSeconds(seconds);
            // The first tick comes one interval after start, not immediately. Keeping the timers
            // in the list holds references to them until StopScheduler disposes them, and the task
            // returned by RunTaskAsync is discarded.
            _timers.Add(new Timer(_ => _ = RunTaskAsync(id), null, interval, interval));
        }
    }

    /// <summary>
    /// 停止任务调度
    /// </summary>
    public virtual void StopScheduler()
    {
        foreach (var timer in _timers)
            timer.Dispose();

        _timers.Clear();
    }

    #endregion
}
