namespace Nop.Services.Installation;

/// <summary>
/// Localization info
/// </summary>
public class LocalizationInfo
{
    /// <summary>
    /// Both values are set only here, and private setters keep them fixed after construction.
    /// </summary>
    public LocalizationInfo(string culture, string language)
    {
        this.Culture = culture;
        this.Language = language;
    }

    /// <summary>
    ///  Gets the culture
    /// </summary>
    public string Culture { get; private set; }

    /// <summary>
    /// Gets the language
    /// </summary>
    public string Language { get; private set; }
}
