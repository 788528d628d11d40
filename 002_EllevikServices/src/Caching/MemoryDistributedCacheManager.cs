using Ellevik.Core.Caching;
using Ellevik.Core.Configuration;
using Ellevik.Core.Infrastructure;
using Microsoft.Extensions.Caching.Distributed;

namespace Ellevik.Services.Caching;

/// <summary>
/// Represents a distributed cache manager that is used when no distributed cache is configured
/// </summary>
public class MemoryDistributedCacheManager : DistributedCacheManager
{
    #region Ctor

    public MemoryDistributedCacheManager(AppSettings appSettings,
        IDistributedCache distributedCache,
        ICacheKeyManager cacheKeyManager,
        IConcurrentCollection<object> concurrentCollection) :
        base(appSettings, distributedCache, cacheKeyManager, concurrentCollection)
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Clear all cache data
    /// </summary>
    public override async Task ClearAsync()
    {
        // IDistributedCache cannot enumerate its keys, so only keys recorded in _localKeyManager
        // are removed. Untracked entries remain in the distributed cache.
        foreach (var key in _localKeyManager.Keys)
            await RemoveAsync(key, false);

        // Local instance data is cleared only after the distributed entries are removed.
        ClearInstanceData();
    }

    /// <summary>
    /// Remove items by cache key prefix
    /// </summary>
    /// <param name="prefix">Cache key prefix</param>
    /// <param name="prefixParameters">Parameters to create cache key prefix</param>
    public override async Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters)
    {
        prefix = PrepareKeyPrefix(prefix, prefixParameters);

        // The keys to remove come from the local instance data, so prefixed keys this process
        // never tracked stay in the distributed cache.
        var keysToRemove = RemoveByPrefixInstanceData(prefix);

        foreach (var keyToRemove in keysToRemove)
            await RemoveAsync(keyToRemove, false);
    }

    #endregion
}
