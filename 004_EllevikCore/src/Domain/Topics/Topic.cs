using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Seo;

namespace Ellevik.Core.Domain.Topics;

/// <summary>专题</summary>
public partial class Topic : BaseEntity, ILocalizedEntity, ISlugSupported
{
    /// <summary>标题</summary>
    public string Title { get; set; }

    /// <summary>描述</summary>
    public string Description { get; set; }

    /// <summary>图标名称</summary>
    public string IconName { get; set; }

    /// <summary>上级专题Id</summary>
    public int ParentTopicId { get; set; }

    /// <summary>站点Id</summary>
    public int StoreId { get; set; }

    /// <summary>是否发布</summary>
    public bool Published { get; set; }

    /// <summary>是否删除</summary>
    public bool Deleted { get; set; }

    /// <summary>显示顺序</summary>
    public int DisplayOrder { get; set; }
}
