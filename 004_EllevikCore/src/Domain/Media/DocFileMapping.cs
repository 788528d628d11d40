using System;

namespace Ellevik.Core.Domain.Media;

/// <summary>文档文件映射</summary>
public partial class DocFileMapping : BaseEntity
{
    /// <summary>全局标识</summary>
    public Guid Gid { get; set; }

    /// <summary>键组（实体类型名）</summary>
    public string FileKeyGroup { get; set; }

    /// <summary>实体Id</summary>
    public int EntityId { get; set; }

    /// <summary>文档文件Id</summary>
    public int DocFileId { get; set; }

    /// <summary>文档类型Id</summary>
    public int DocFileTypeId { get; set; }

    /// <summary>显示顺序</summary>
    public int DisplayOrder { get; set; }
}
