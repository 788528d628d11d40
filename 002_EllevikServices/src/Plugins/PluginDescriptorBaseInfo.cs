using System;
using Newtonsoft.Json;

namespace Ellevik.Services.Plugins;

/// <summary>
/// Presents the information about plugin retrieved from directories and plugins.json file.
/// </summary>
public class PluginDescriptorBaseInfo : IComparable<PluginDescriptorBaseInfo>
{
    #region Properties

    /// <summary>
    /// Keys come from nameof, so renaming a property also renames its JSON key and stops existing
    /// plugins.json entries from filling it.
    /// </summary>
    [JsonProperty(PropertyName = nameof(SystemName))]
    public virtual string SystemName { get; set; }

    /// <summary>
    /// Gets or sets the version
    /// </summary>
    [JsonProperty(PropertyName = nameof(Version))]
    public virtual string Version { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Compare to plugin version
    /// </summary>
    /// <param name="other">Other plugin nformation</param>
    /// <returns>result</returns>
    public int CompareTo(PluginDescriptorBaseInfo other)
    {
        // Sorts by SystemName alone, ignoring case under invariant culture. Version plays no part.
        return string.Compare(SystemName, other.SystemName, StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Returns a value indicating whether this instance is equal to a specified object
    /// </summary>
    /// <param name="value">An object to compare to this instance</param>
    /// <returns>true if value is an instance of entity and equals the value of this instance; otherwise, false</returns>
    public override bool Equals(object value)
    {
        // Equality uses SystemName alone and compares it with exact case. A null SystemName is
        // never equal to anything.
        return SystemName?.Equals((value as PluginDescriptorBaseInfo)?.SystemName) ?? false;
    }

    /// <summary>
    /// Returns the hash code for this instance
    /// </summary>
    /// <returns>A 32-bit signed integer that is the hash code for this instance</returns>
    public override int GetHashCode()
    {
        // The hash follows SystemName only, matching what Equals compares.
        return SystemName.GetHashCode();
    }

    /// <summary>
    /// Gets a brand new instance of this object without any information about subscriber information
    /// </summary>
    [JsonIgnore]
    public virtual PluginDescriptorBaseInfo GetBaseInfoCopy => new()
    {
        SystemName = SystemName,
        Version = Version
    };

    #endregion
}
