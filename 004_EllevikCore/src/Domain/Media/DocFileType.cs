namespace Ellevik.Core.Domain.Media;

/// <summary>文档类型</summary>
public partial class DocFileType : BaseEntity
{
    /// <summary>键组（实体类型名）</summary>
    public string FileKeyGroup { get; set; }

    /// <summary>类型名称</summary>
    public string DocFileTypeName { get; set; }
}
