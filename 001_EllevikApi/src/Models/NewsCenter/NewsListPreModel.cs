/*
 * Holds the data a news list page needs: a panel heading, language choices as select-list items,
 * and the news categories as cascader entries.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.NewsCenter;

/// <summary>
/// Extends BaseSourceModel with three plain settable properties and no logic.
/// </summary>
public record NewsListPreModel : BaseSourceModel
{
    /// <summary>
    /// 标题
    /// </summary>
    public string PanelHeadTitle { get; set; }
    /// <summary>
    /// v语言集合
    /// </summary>
    public IEnumerable<SelectListItem> LanguageList { get; set; }
    /// <summary>
    /// 网站新闻分类
    /// </summary>
    public IEnumerable<CascaderListModel> NewsCategoryList { get; set; }
}
