using System.ComponentModel;

namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 合同日志类型
/// </summary>
public enum ContractLogType
{
    /// <summary>
    /// 后台
    /// </summary>
    [Description("后台")]
    AdminArea = 10,
}
