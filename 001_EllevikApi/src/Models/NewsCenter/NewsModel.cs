using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.NewsCenter;

/// <summary>
/// 新闻 
/// </summary>
public record NewsModel : BaseEllevikModel
{
    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 语言
    /// </summary>
    public string Lang { get; set; }
    /// <summary>
    /// 内容简介
    /// </summary>
    public string ShortContent { get; set; }
    /// <summary>
    /// 详细内容
    /// </summary>
    public string AllContent { get; set; }
    /// <summary>
    /// 提供商Id
    /// </summary>
    public string Provider { get; set; }
    /// <summary>
    /// 提供商链接
    /// </summary>
    public string ProviderUrl { get; set; }
    /// <summary>
    /// 是否允许评论
    /// </summary>
    public bool AllowComments { get; set; }
    /// <summary>
    /// 元标题
    /// </summary>
    public string MetaTitle { get; set; }
    /// <summary>
    /// 关键字
    /// </summary>
    public string MetaKeywords { get; set; }
    /// <summary>
    /// 描述
    /// </summary>
    public string MetaDescription { get; set; }
    /// <summary>
    /// 是否置顶
    /// </summary>
    public bool OnTop { get; set; }
    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }
    /// <summary>
    /// v语言集合
    /// </summary>
    public IEnumerable<SelectListItem> LanguageList { get; set; }
    /// <summary>
    /// 选择 NewsCategoryList 对应的ID
    /// </summary>
    public string[] SelectNewsCategory { get; set; }
    /// <summary>
    /// 网站新闻分类
    /// </summary>
    public IEnumerable<CascaderListModel> NewsCategoryList { get; set; }
}
