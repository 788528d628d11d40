using System;

namespace Ellevik.Core.Domain.Media;

/// <summary>文档文件</summary>
public partial class DocFile : BaseEntity
{
    /// <summary>文件名</summary>
    public string Filename { get; set; }

    /// <summary>虚拟路径</summary>
    public string VirtualPath { get; set; }

    /// <summary>下载地址</summary>
    public string DownloadUrl { get; set; }

    /// <summary>MIME类型</summary>
    public string MimeType { get; set; }

    /// <summary>标题</summary>
    public string TitleAttribute { get; set; }

    /// <summary>文件大小（KB）</summary>
    public int FileSize { get; set; }

    /// <summary>创建时间（UTC）</summary>
    public DateTime CreatedUtc { get; set; }
}
