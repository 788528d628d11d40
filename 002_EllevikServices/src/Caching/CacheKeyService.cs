using System.Globalization;
using System.Linq;
using Ellevik.Core;
using Ellevik.Core.Caching;

namespace Ellevik.Services.Caching;

/// <summary>
/// Represents the base of the cache managers: formats cache keys and prefixes with their parameters
/// </summary>
public abstract partial class CacheKeyService : ICacheKeyService
{
    #region Utilities

    /// <summary>
    /// Converts a key parameter: an entity becomes its Id, a decimal its invariant text
    /// </summary>
    protected virtual object CreateCacheKeyParameters(object parameter)
    {
        return parameter switch
        {
            null => "null",
            BaseEntity entity => entity.Id,
            decimal value => value.ToString(CultureInfo.InvariantCulture),
            _ => parameter
        };
    }

    /// <summary>
    /// Formats a cache key prefix with its parameters
    /// </summary>
    protected virtual string PrepareKeyPrefix(string prefix, params object[] prefixParameters)
    {
        return prefixParameters?.Any() == true
            ? string.Format(prefix, prefixParameters.Select(CreateCacheKeyParameters).ToArray())
            : prefix;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Creates a copy of the cache key, formatted with the parameters
    /// </summary>
    public virtual CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters)
    {
        return cacheKey.Create(CreateCacheKeyParameters, cacheKeyParameters);
    }

    #endregion
}
