namespace Ellevik.Services.Installation;

/// <summary>
/// Represents default values related to installation
/// </summary>
public static partial class EllevikInstallationDefaults
{
    /// <summary>
    /// Gets the folder (under the application's content root) of the localization resource files
    /// </summary>
    public static string LocalizationResourcesPath => "App_Data/Localization";

    /// <summary>
    /// Gets the extension of the localization resource files
    /// </summary>
    public static string LocalizationResourcesFileExtension => "ellevikres.xml";
}
