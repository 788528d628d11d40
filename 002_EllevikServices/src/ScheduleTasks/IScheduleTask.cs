using System.Threading.Tasks;

namespace Ellevik.Services.ScheduleTasks;

/// <summary>
/// 计划任务接口
/// </summary>
public partial interface IScheduleTask
{
    /// <summary>
    /// 执行计划任务
    /// </summary>
    Task ExecuteAsync();
}
