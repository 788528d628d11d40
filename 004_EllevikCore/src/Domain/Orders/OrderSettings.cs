using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Orders;

/// <summary>
/// 订单设置
/// </summary>
public partial class OrderSettings : ISettings
{
    /// <summary>
    /// 启用自动计算订单金额
    /// </summary>
    public bool AutoTotalMoneyEnabled { get; set; }

    /// <summary>
    /// 启用托盘
    /// </summary>
    public bool PalletEnabled { get; set; }
}
