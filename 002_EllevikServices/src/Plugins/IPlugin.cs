using System.Threading.Tasks;

namespace Ellevik.Services.Plugins;

/// <summary>
/// Represents a plugin
/// </summary>
public interface IPlugin
{
    /// <summary>
    /// Gets a configuration page URL
    /// </summary>
    string GetConfigurationPageUrl();

    /// <summary>
    /// Gets or sets the plugin descriptor
    /// </summary>
    PluginDescriptor PluginDescriptor { get; set; }

    /// <summary>
    /// Install plugin
    /// </summary>
    Task InstallAsync();

    /// <summary>
    /// Uninstall plugin
    /// </summary>
    Task UninstallAsync();

    /// <summary>
    /// Update the plugin
    /// </summary>
    /// <param name="currentVersion">The current version of the plugin</param>
    /// <param name="targetVersion">The target version of the plugin</param>
    Task UpdateAsync(string currentVersion, string targetVersion);

    /// <summary>
    /// Prepare plugin to the uninstallation
    /// </summary>
    Task PreparePluginToUninstallAsync();
}
