namespace Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Framework.Models;

/// <summary>
/// Represents an advertising model
/// </summary>
public partial record AdvertisingModel : BaseEllevikModel
{
    #region Properties

    /// <summary>
    /// Gets the title
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// Gets the description
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 目标URL
    /// </summary>
    public string TargetUrl { get; set; }

    /// <summary>
    /// 图片URL
    /// </summary>
    public string PictureUrl { get; set; }

    #endregion
}
