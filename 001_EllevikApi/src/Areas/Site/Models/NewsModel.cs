/*
 * Holds one news item's text, category name, provider, comment and pinning flags, page metadata
 * and timestamps, on top of the base entity model's members.
 */
namespace Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Framework.Models;
using System;

/// <summary>
/// Represents a news item model
/// </summary>
public partial record NewsModel : BaseEllevikEntityModel
{
    #region Properties

    public string Title { get; set; }

    public string ShortContent { get; set; }

    public string AllContent { get; set; }

    public string NewsCategoryName { get; set; }
    public string Provider { get; set; }
    public string ProviderUrl { get; set; }

    /// <summary>
    /// Comments stay off unless set to true.
    /// </summary>
    public bool AllowComments { get; set; } = false;

    public string MetaTitle { get; set; }

    public string MetaKeywords { get; set; }

    public string MetaDescription { get; set; }

    /// <summary>
    /// 首页置顶
    /// </summary>
    public bool OnTop { get; set; } = false;
    /// <summary>
    /// Neither timestamp has an initializer, so each holds DateTime.MinValue until assigned.
    /// </summary>
    public DateTime ModifiedTime { get; set; }
    public DateTime CreatedTime { get; set; }

    #endregion
}
