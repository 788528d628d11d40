using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Brands;

/// <summary>
/// Represents a brand model
/// </summary>
public record BrandModel : BaseEllevikEntityModel
{
    #region Ctor

    public BrandModel()
    {
        // Starts with an empty list so a new brand can take locales without a null check, though
        // the public setter can still replace it.
        Locales = [];
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets a brand no
    /// </summary>
    public string BrandNo { get; set; }

    /// <summary>
    /// Gets or sets a brand Name
    /// </summary>
    public string BrandName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this item inhouse brand
    /// </summary>
    public bool InHouseBrand { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this item is active
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// Gets or sets a brand locales
    /// </summary>
    public IList<BrandLocalizedModel> Locales { get; set; }

    #endregion
}
