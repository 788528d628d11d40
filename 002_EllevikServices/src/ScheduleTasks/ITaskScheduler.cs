using System.Threading.Tasks;

namespace Ellevik.Services.ScheduleTasks;

/// <summary>
/// 任务调度器接口
/// </summary>
public partial interface ITaskScheduler
{
    /// <summary>
    /// 初始化任务调度器
    /// </summary>
    Task InitializeAsync();

    /// <summary>
    /// 开始任务调度
    /// </summary>
    void StartScheduler();

    /// <summary>
    /// 停止任务调度
    /// </summary>
    void StopScheduler();
}
