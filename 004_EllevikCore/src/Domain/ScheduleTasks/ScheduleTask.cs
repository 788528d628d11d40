using System;

namespace Ellevik.Core.Domain.ScheduleTasks;

/// <summary>计划任务</summary>
public partial class ScheduleTask : BaseEntity
{
    /// <summary>任务名称</summary>
    public string ScheduleTaskName { get; set; }

    /// <summary>任务类型名</summary>
    public string Type { get; set; }

    /// <summary>间隔时间（秒）</summary>
    public int Seconds { get; set; }

    /// <summary>是否启用</summary>
    public bool Enabled { get; set; }

    /// <summary>出错时是否停止</summary>
    public bool StopOnError { get; set; }

    /// <summary>最后开始时间（UTC）</summary>
    public DateTime? LastStartUtc { get; set; }

    /// <summary>最后结束时间（UTC）</summary>
    public DateTime? LastEndUtc { get; set; }

    /// <summary>最后成功时间（UTC）</summary>
    public DateTime? LastSuccessUtc { get; set; }
}
