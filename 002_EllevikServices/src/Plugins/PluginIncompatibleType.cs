namespace Ellevik.Services.Plugins
{
    /// <summary>
    /// Define types of incompatibility
    /// </summary>
    public enum PluginIncompatibleType
    {
        /// <summary>
        /// If plugin isn't compatible with current version
        /// </summary>
        NotCompatibleWithCurrentVersion,

        /// <summary>
        /// If plugin doesn't contain the main assembly 
        /// </summary>
        MainAssemblyNotFound,

        /// <summary>
        /// If plugin has collisions with the loaded plugins
        /// </summary>
        HasCollisions,
    }
}
