using System.ComponentModel;

namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 合同状态
/// </summary>
public enum ContractStatus
{
    /// <summary>
    /// 草稿
    /// </summary>
    [Description("草稿")]
    Draft = 10,

    /// <summary>
    /// 审核中
    /// </summary>
    [Description("审核中")]
    Auditing = 20,

    /// <summary>
    /// 待执行
    /// </summary>
    [Description("待执行")]
    Approved = 30,

    /// <summary>
    /// 执行中
    /// </summary>
    [Description("执行中")]
    ExecutingOrder = 40,

    /// <summary>
    /// 已完结
    /// </summary>
    [Description("已完结")]
    Completed = 60,
}
