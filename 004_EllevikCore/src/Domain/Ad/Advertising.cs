using System;

namespace Ellevik.Core.Domain.Ad;

/// <summary>
/// 广告
/// </summary>
public partial class Advertising : BaseEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 链接地址
    /// </summary>
    public string TargetUrl { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 广告类型标识
    /// </summary>
    public int AdvertisingTypeId { get; set; }

    /// <summary>
    /// 语言标识
    /// </summary>
    public int LanguageId { get; set; }

    /// <summary>
    /// 图片标识
    /// </summary>
    public int PictureId { get; set; }

    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// 站点标识
    /// </summary>
    public int StoreId { get; set; }
}
