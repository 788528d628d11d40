using System;

namespace Ellevik.Core.Domain.NewsCenter;

/// <summary>新闻</summary>
public partial class News : BaseEntity
{
    /// <summary>全局标识</summary>
    public Guid Gid { get; set; }

    /// <summary>标题</summary>
    public string Title { get; set; }

    /// <summary>摘要</summary>
    public string ShortContent { get; set; }

    /// <summary>全文</summary>
    public string AllContent { get; set; }

    /// <summary>来源</summary>
    public string Provider { get; set; }

    /// <summary>来源网址</summary>
    public string ProviderUrl { get; set; }

    /// <summary>是否允许评论</summary>
    public bool AllowComments { get; set; }

    /// <summary>Meta 标题</summary>
    public string MetaTitle { get; set; }

    /// <summary>Meta 关键词</summary>
    public string MetaKeywords { get; set; }

    /// <summary>Meta 描述</summary>
    public string MetaDescription { get; set; }

    /// <summary>新闻分类Id</summary>
    public int NewsCategoryId { get; set; }

    /// <summary>语言Id</summary>
    public int LanguageId { get; set; }

    /// <summary>站点Id</summary>
    public int StoreId { get; set; }

    /// <summary>是否置顶</summary>
    public bool OnTop { get; set; }

    /// <summary>是否发布</summary>
    public bool Published { get; set; }

    /// <summary>是否删除</summary>
    public bool Deleted { get; set; }

    /// <summary>创建时间（UTC）</summary>
    public DateTime CreatedUtc { get; set; }

    /// <summary>修改时间（UTC）</summary>
    public DateTime ModifiedUtc { get; set; }
}
