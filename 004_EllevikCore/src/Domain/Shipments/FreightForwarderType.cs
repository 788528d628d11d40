namespace Ellevik.Core.Domain.Shipments;

/// <summary>
/// 固定货代公司（货代公司Id）
/// </summary>
public enum FreightForwarderType
{
    /// <summary>
    /// 香港货代
    /// </summary>
    HK = 1
}
