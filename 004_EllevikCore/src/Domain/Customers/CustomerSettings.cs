using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户设置
/// </summary>
public partial class CustomerSettings : ISettings
{
    /// <summary>
    /// 启用客户编号
    /// </summary>
    public bool CustomerNoEnabled { get; set; }

    /// <summary>
    /// 启用客户编号自动排序
    /// </summary>
    public bool AutoCustomerNoEnabled { get; set; }

    /// <summary>
    /// 启用客户商品订货单
    /// </summary>
    public bool CustomerProductEnabled { get; set; }

    /// <summary>
    /// 启用国家
    /// </summary>
    public bool CountryEnabled { get; set; }

    /// <summary>
    /// 启用省市
    /// </summary>
    public bool CityEnabled { get; set; }

    /// <summary>
    /// 启用区域
    /// </summary>
    public bool CityAreaEnabled { get; set; }
}
