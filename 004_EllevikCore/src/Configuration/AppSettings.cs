/*
 * Keeps one configuration object per concrete type; Update adds or replaces entries, and Get looks
 * them up by exact type.
 */
using System;
using System.Collections.Generic;

namespace Ellevik.Core.Configuration;

/// <summary>
/// 应用配置（按类型保存各配置节）
/// </summary>
public partial class AppSettings
{
    #region Fields

    private readonly Dictionary<Type, IConfig> _configurations = new();

    #endregion

    #region Ctor

    public AppSettings(IList<IConfig> configurations = null)
    {
        Update(configurations);
    }

    #endregion

    #region Methods

    /// <summary>
    /// 取配置节
    /// </summary>
    public TConfig Get<TConfig>() where TConfig : class, IConfig
    {
        if (_configurations.TryGetValue(typeof(TConfig), out var config))
            return (TConfig)config;

        // The key is each config's runtime type, so asking for a base type or interface of a
        // stored config throws.
        throw new EllevikException($"No configuration with type '{typeof(TConfig)}' found");
    }

    /// <summary>
    /// 更新（替换同类型的）配置节
    /// </summary>
    public void Update(IList<IConfig> configurations)
    {
        // A later config of the same runtime type replaces the earlier one, and null input changes
        // nothing.
        foreach (var config in configurations ?? new List<IConfig>())
            _configurations[config.GetType()] = config;
    }

    #endregion
}
