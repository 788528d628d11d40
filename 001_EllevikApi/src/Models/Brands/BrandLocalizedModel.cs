using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Brands;

/// <summary>
/// Represents a brand localized model
/// </summary>
public record BrandLocalizedModel : ILocalizedLocaleModel
{
    /// <summary>
    /// Gets or sets a language id
    /// </summary>
    public int LanguageId { get; set; }

    /// <summary>
    /// Gets or sets a brand Unique code
    /// </summary>
    public string UniqueCode { get; set; }

    /// <summary>
    /// Gets or sets a flag image
    /// </summary>
    public string FlagImage { get; set; }

    /// <summary>
    /// Gets or sets the brand name
    /// </summary>
    public string BrandName { get; set; }
}
