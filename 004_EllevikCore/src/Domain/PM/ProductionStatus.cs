using System.ComponentModel;

namespace Ellevik.Core.Domain.PM;

/// <summary>
/// 生产状态
/// </summary>
public enum ProductionStatus
{
    /// <summary>
    /// 待生产
    /// </summary>
    [Description("待生产")]
    Waitting = 10,

    /// <summary>
    /// 生产中
    /// </summary>
    [Description("生产中")]
    Processing = 20,

    /// <summary>
    /// 已完成
    /// </summary>
    [Description("已完成")]
    Completed = 30
}
