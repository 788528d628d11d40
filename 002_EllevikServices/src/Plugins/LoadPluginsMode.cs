namespace Ellevik.Services.Plugins
{
    /// <summary>
    /// Defines a value indicating a mode for loading plugin
    /// </summary>
    public enum LoadPluginsMode
    {
        /// <summary>
        /// Defines a value indicating that all plugins will be loaded
        /// </summary>
        All = 0,

        /// <summary>
        /// Defines a value indicating that the plugins of the installed application will be loaded only
        /// </summary>
        InstalledOnly = 10,

        /// <summary>
        /// Defines a value indicating that only plugins that are not installed will be loaded
        /// </summary>
        NotInstalledOnly = 20
    }
}
