using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Areas.Site.Models;

/// <summary>
/// 产品分页
/// </summary>
public record ProductPagedListModel : BasePagedModel
{
    /// <summary>
    /// Seo标题
    /// </summary>
    public string MetaTitle { get; set; }

    /// <summary>
    /// Seo关键字
    /// </summary>
    public string MetaKeywords { get; set; }

    /// <summary>
    /// Seo描述
    /// </summary>
    public string MetaDescription { get; set; }
}
