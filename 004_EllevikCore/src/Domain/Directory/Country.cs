using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Directory;

/// <summary>
/// 国家
/// </summary>
public partial class Country : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 国家标识（外键列名）
    /// </summary>
    public int CountryId { get; set; }

    /// <summary>
    /// 国家名称
    /// </summary>
    public string CountryName { get; set; }

    /// <summary>
    /// 两位 ISO 代码
    /// </summary>
    public string TwoLetterIsoCode { get; set; }

    /// <summary>
    /// 三位 ISO 代码
    /// </summary>
    public string ThreeLetterIsoCode { get; set; }

    /// <summary>
    /// 所属洲
    /// </summary>
    public string Continent { get; set; }

    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
