using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Areas.Site.Models;

/// <summary>
/// 主题模型
/// </summary>
public record TopicModel : BaseEllevikModel
{
    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Icon图标名称
    /// </summary>
    public string IconName { get; set; }

    /// <summary>
    /// SEO标题
    /// </summary>
    public string MetaTitle { get; set; }

    /// <summary>
    /// SEO关键词
    /// </summary>
    public string MetaKeywords { get; set; }

    /// <summary>
    /// SEO描述
    /// </summary>
    public string MetaDescription { get; set; }

    /// <summary>
    /// 栏目详情
    /// </summary>
    public IEnumerable<TopicItemModel> Items { get; set; }

    /// <summary>
    /// 子节点
    /// </summary>
    public IEnumerable<TopicModel> Children { get; set; }
}
