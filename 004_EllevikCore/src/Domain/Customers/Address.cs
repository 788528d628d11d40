namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 地址
/// </summary>
public partial class Address : BaseEntity
{
    /// <summary>
    /// 姓名
    /// </summary>
    public string RealName { get; set; }

    /// <summary>
    /// 详细地址
    /// </summary>
    public string DetailedAddress { get; set; }

    /// <summary>
    /// 国家标识
    /// </summary>
    public int CountryId { get; set; }

    /// <summary>
    /// 省份标识
    /// </summary>
    public int StateProvinceId { get; set; }

    /// <summary>
    /// 城市标识
    /// </summary>
    public int CityId { get; set; }
}
