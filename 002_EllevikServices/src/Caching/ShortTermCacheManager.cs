using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Ellevik.Core.Caching;

namespace Ellevik.Services.Caching;

/// <summary>
/// Represents a short-term cache manager: values live as long as the instance (one per request)
/// </summary>
public partial class ShortTermCacheManager : CacheKeyService, IShortTermCacheManager
{
    #region Fields

    private readonly ConcurrentDictionary<string, object> _items = new();

    #endregion

    #region Methods

    /// <summary>
    /// Get a cached item; on a miss load it and keep it for this instance
    /// </summary>
    public virtual async Task<T> GetAsync<T>(Func<Task<T>> acquire, CacheKey cacheKey, params object[] cacheKeyParameters)
    {
        var key = PrepareKeyForDefaultCache(cacheKey, cacheKeyParameters).Key;
        if (_items.TryGetValue(key, out var value))
            return (T)value;

        var result = await acquire();
        if (result != null)
            _items[key] = result;

        return result;
    }

    #endregion
}
