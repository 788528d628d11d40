using System.Threading.Tasks;
using Ellevik.Core.Domain.ScheduleTasks;

namespace Ellevik.Services.ScheduleTasks;
/// <summary>
/// 计划任务实例接口
/// </summary>
public partial interface IScheduleTaskRunner
{
    /// <summary>
    /// 执行计划任务
    /// </summary>
    /// <param name="scheduleTask">计划任务对象</param>
    /// <param name="forceRun">强制执行</param>
    /// <param name="throwException">抛出异常</param>
    /// <param name="ensureRunOncePerPeriod">确保每个周期执行一个任务</param>
    Task ExecuteAsync(ScheduleTask scheduleTask, bool forceRun = false, bool throwException = false, bool ensureRunOncePerPeriod = true);
}
