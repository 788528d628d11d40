namespace Ellevik.Core.Domain.Media;

/// <summary>图片类型</summary>
public partial class PictureType : BaseEntity
{
    /// <summary>键组（实体类型名）</summary>
    public string PictureKeyGroup { get; set; }

    /// <summary>类型名称</summary>
    public string PictureTypeName { get; set; }
}
