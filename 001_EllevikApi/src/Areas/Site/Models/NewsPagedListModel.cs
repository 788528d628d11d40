namespace Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Framework.Models;

/// <summary>
/// Represents a news paged list model
/// </summary>
public partial record NewsPagedListModel : BasePagedModel
{
    #region Properties

    /// <summary>
    /// These meta fields belong to the listing as a whole, separate from each NewsModel's own.
    /// </summary>
    public string MetaTitle { get; set; }

    public string MetaKeywords { get; set; }

    public string MetaDescription { get; set; }

    #endregion
}
