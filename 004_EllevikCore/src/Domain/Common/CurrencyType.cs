namespace Ellevik.Core.Domain.Common;

/// <summary>
/// 货币类型（值为货币标识）
/// </summary>
public enum CurrencyType
{
    /// <summary>
    /// 美元
    /// </summary>
    USD = 2
}
