using Ellevik.Core.Caching;

namespace Ellevik.Services.Common.Parameters;

/// <summary>
/// Represents default values related to common services
/// </summary>
public static partial class EllevikCommonDefaults
{
    /// <summary>
    /// Gets the path (relative to the store location) that keeps the application alive
    /// </summary>
    public static string KeepAlivePath => "keepalive/index";

    /// <summary>
    /// Gets the path of the installation-completed notice
    /// </summary>
    /// <remarks>
    /// {0} : version, {1} : whether the request is local, {2} : email, {3} : store location, {4} : language code, {5} : culture
    /// </remarks>
    public static string EllevikInstallationCompletedPath => "installation-completed?version={0}&local={1}&email={2}&url={3}&language={4}&culture={5}";

    /// <summary>
    /// Gets the path of the extensions versions list
    /// </summary>
    public static string EllevikExtensionsVersionsPath => "extensions-versions";

    #region Caching defaults

    /// <summary>
    /// Gets a key for caching the generic attributes of an entity
    /// </summary>
    /// <remarks>
    /// {0} : entity ID, {1} : key group
    /// </remarks>
    public static CacheKey GenericAttributeCacheKey => new("Ellevik.genericattribute.{0}-{1}");

    #endregion
}
