namespace Ellevik.Core.Domain.Directory;

/// <summary>
/// 城市区域
/// </summary>
public partial class CityArea : BaseEntity
{
    /// <summary>
    /// 区域名称
    /// </summary>
    public string CityAreaName { get; set; }

    /// <summary>
    /// 城市标识
    /// </summary>
    public int CityId { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
