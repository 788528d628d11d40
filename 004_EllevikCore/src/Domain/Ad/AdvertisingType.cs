using Ellevik.Core.Domain.Seo;

namespace Ellevik.Core.Domain.Ad;

/// <summary>
/// 广告类型
/// </summary>
public partial class AdvertisingType : BaseEntity, ISlugSupported
{
    /// <summary>
    /// 广告类型名称
    /// </summary>
    public string AdvertisingTypeName { get; set; }

    /// <summary>
    /// 图片宽度
    /// </summary>
    public int PictureWidth { get; set; }

    /// <summary>
    /// 图片高度
    /// </summary>
    public int PictureHeight { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }

    /// <summary>
    /// 是否已删除
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 站点标识
    /// </summary>
    public int StoreId { get; set; }
}
