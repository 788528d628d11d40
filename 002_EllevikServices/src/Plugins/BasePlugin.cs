using System.Threading.Tasks;

namespace Ellevik.Services.Plugins
{
    /// <summary>
    /// Represents a plugin
    /// </summary>
    public abstract class BasePlugin : IPlugin
    {
        /// <summary>
        /// Gets a configuration page URL
        /// </summary>
        public virtual string GetConfigurationPageUrl()
        {
            // Null unless a derived plugin overrides it with its own page URL.
            return null;
        }

        /// <summary>
        /// Gets or sets the plugin descriptor
        /// </summary>
        public virtual PluginDescriptor PluginDescriptor { get; set; }

        /// <summary>
        /// Install plugin
        /// </summary>
        public virtual Task InstallAsync()
        {
            // Install, uninstall, update and prepare steps are all no-ops here, so a plugin
            // overrides only the ones it needs.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uninstall plugin
        /// </summary>
        public virtual Task UninstallAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Update the plugin
        /// </summary>
        /// <param name="currentVersion">Current version of the plugin</param>
        /// <param name="targetVersion">New version of the plugin</param>
        public virtual Task UpdateAsync(string currentVersion, string targetVersion)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Method is called on "Restart application plugin" postback from a plugin list page for each plugin, including inactive
        /// </summary>
        public virtual Task PreparePluginToUninstallAsync()
        {
            // Runs for every listed plugin, inactive ones too, so an override must not assume the
            // plugin is active.
            return Task.CompletedTask;
        }
    }
}
