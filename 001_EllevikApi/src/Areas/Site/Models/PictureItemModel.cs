namespace Ellevik.Api.Areas.Site.Models;

/// <summary>
/// Represents a picture item model
/// </summary>
public partial record PictureItemModel
{
    #region Properties

    /// <summary>
    /// Gets or sets the picture URL
    /// </summary>
    public string PictureUrl { get; set; }

    /// <summary>
    /// Gets or sets the thumb picture URL
    /// </summary>
    public string ThumbnailPictureUrl { get; set; }

    /// <summary>
    /// Gets or sets the calculated picture alternate attribute of picture
    /// </summary>
    public string AltAttribute { get; set; }

    /// <summary>
    /// Gets or sets the calculated picture title attribute of picture
    /// </summary>
    public string TitleAttribute { get; set; }

    #endregion
}
