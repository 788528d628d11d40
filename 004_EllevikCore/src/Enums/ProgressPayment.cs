namespace Ellevik.Core.Enums;

/// <summary>
/// 系统内置的收付款进度（收付款进度Id）
/// </summary>
public enum ProgressPayment
{
    /// <summary>
    /// 固定定金
    /// </summary>
    FixedDeposit = 5,

    /// <summary>
    /// 手动付款
    /// </summary>
    ManualPayment = 6
}
