/*
 * Describes one product picture, linked to its product by a Guid, with file name, title text and
 * display order.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

public record ProductPictureModel : BaseEllevikEntityModel
{
    #region Properties

    public Guid ProductGuid { get; set; }
    public string TitleAttribute { get; set; }

    public string Filename { get; set; }

    public string Picture { get; set; }

    public int DisplayOrder { get; set; }

    #endregion
}
