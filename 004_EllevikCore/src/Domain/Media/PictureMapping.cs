using System;

namespace Ellevik.Core.Domain.Media;

/// <summary>图片映射</summary>
public partial class PictureMapping : BaseEntity
{
    /// <summary>全局标识</summary>
    public Guid Gid { get; set; }

    /// <summary>键组（实体类型名）</summary>
    public string PictureKeyGroup { get; set; }

    /// <summary>实体Id</summary>
    public int EntityId { get; set; }

    /// <summary>图片Id</summary>
    public int PictureId { get; set; }

    /// <summary>图片类型Id</summary>
    public int PictureTypeId { get; set; }

    /// <summary>显示顺序</summary>
    public int DisplayOrder { get; set; }
}
