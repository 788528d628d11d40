using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Media;

/// <summary>媒体设置</summary>
public partial class MediaSettings : ISettings
{
    /// <summary>头像图片尺寸</summary>
    public int AvatarPictureSize { get; set; }

    /// <summary>产品列表图片尺寸</summary>
    public int ProductListPictureSize { get; set; }

    /// <summary>产品详情图片尺寸</summary>
    public int ProductDetailPictureSize { get; set; }

    /// <summary>是否启用图片缩放</summary>
    public bool DefaultPictureZoomEnabled { get; set; }

    /// <summary>图片最大尺寸</summary>
    public int MaximumImageSize { get; set; }

    /// <summary>默认图片质量</summary>
    public int DefaultImageQuality { get; set; }

    /// <summary>是否使用多个缩略图目录</summary>
    public bool MultipleThumbDirectories { get; set; }

    /// <summary>是否使用绝对图片路径</summary>
    public bool UseAbsoluteImagePath { get; set; }
}
