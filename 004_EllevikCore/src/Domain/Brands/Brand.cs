using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Brands;

/// <summary>
/// 品牌
/// </summary>
public partial class Brand : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 品牌名称
    /// </summary>
    public string BrandName { get; set; }

    /// <summary>
    /// 品牌编号
    /// </summary>
    public string BrandNo { get; set; }

    /// <summary>
    /// 是否自有品牌
    /// </summary>
    public bool InHouseBrand { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
