using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Seo;

namespace Ellevik.Core.Domain.NewsCenter;

/// <summary>新闻分类</summary>
public partial class NewsCategory : BaseEntity, ILocalizedEntity, ISlugSupported
{
    /// <summary>分类名称</summary>
    public string NewsCategoryName { get; set; }

    /// <summary>上级分类Id</summary>
    public int ParentNewsCategoryId { get; set; }

    /// <summary>Meta 标题</summary>
    public string MetaTitle { get; set; }

    /// <summary>Meta 关键词</summary>
    public string MetaKeywords { get; set; }

    /// <summary>Meta 描述</summary>
    public string MetaDescription { get; set; }

    /// <summary>站点Id</summary>
    public int StoreId { get; set; }

    /// <summary>是否发布</summary>
    public bool Published { get; set; }

    /// <summary>是否删除</summary>
    public bool Deleted { get; set; }

    /// <summary>显示顺序</summary>
    public int DisplayOrder { get; set; }
}
