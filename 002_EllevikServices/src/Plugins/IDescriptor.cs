namespace Ellevik.Services.Plugins
{
    /// <summary>
    /// Represents a plugin descriptor
    /// </summary>
    public interface IDescriptor
    {
        /// <summary>
        /// Gets or sets plugin system name
        /// </summary>
        string SystemName { get; set; }

        /// <summary>
        /// Gets or sets a friendly name for plugin
        /// </summary>
        string FriendlyName { get; set; }
    }
}
