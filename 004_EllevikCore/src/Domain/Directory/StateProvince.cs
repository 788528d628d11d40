namespace Ellevik.Core.Domain.Directory;

/// <summary>
/// 省份
/// </summary>
public partial class StateProvince : BaseEntity
{
    /// <summary>
    /// 省份标识（外键列名）
    /// </summary>
    public int StateProvinceId { get; set; }

    /// <summary>
    /// 省份名称
    /// </summary>
    public string StateProvinceName { get; set; }

    /// <summary>
    /// 简称
    /// </summary>
    public string Abbreviation { get; set; }

    /// <summary>
    /// 国家标识
    /// </summary>
    public int CountryId { get; set; }
}
