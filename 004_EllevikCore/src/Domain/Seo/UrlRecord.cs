namespace Ellevik.Core.Domain.Seo;

/// <summary>URL 别名记录</summary>
public partial class UrlRecord : BaseEntity
{
    /// <summary>实体Id</summary>
    public int EntityId { get; set; }

    /// <summary>实体名称</summary>
    public string EntityName { get; set; }

    /// <summary>别名</summary>
    public string Slug { get; set; }

    /// <summary>是否有效</summary>
    public bool Active { get; set; }

    /// <summary>语言Id</summary>
    public int LanguageId { get; set; }
}
