namespace Ellevik.Core.Domain.Directory;

/// <summary>
/// 城市
/// </summary>
public partial class City : BaseEntity
{
    /// <summary>
    /// 城市标识（外键列名）
    /// </summary>
    public int CityId { get; set; }

    /// <summary>
    /// 城市名称
    /// </summary>
    public string CityName { get; set; }

    /// <summary>
    /// 简称
    /// </summary>
    public string Abbreviation { get; set; }

    /// <summary>
    /// 省份标识
    /// </summary>
    public int StateProvinceId { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
