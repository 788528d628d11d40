using System;

namespace Ellevik.Core.Domain.Media;

/// <summary>图片</summary>
public partial class Picture : BaseEntity
{
    /// <summary>全局标识</summary>
    public Guid Gid { get; set; }

    /// <summary>文件名</summary>
    public string Filename { get; set; }

    /// <summary>虚拟路径</summary>
    public string VirtualPath { get; set; }

    /// <summary>MIME类型</summary>
    public string MimeType { get; set; }

    /// <summary>Alt 文本</summary>
    public string AltAttribute { get; set; }

    /// <summary>标题文本</summary>
    public string TitleAttribute { get; set; }
}
