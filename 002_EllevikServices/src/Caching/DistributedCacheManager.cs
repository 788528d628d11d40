using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Configuration;
using Microsoft.Extensions.Caching.Distributed;
using Newtonsoft.Json;

namespace Ellevik.Services.Caching;

/// <summary>
/// Represents the base distributed cache manager: values are stored as JSON in the distributed cache,
/// and this instance keeps an in-memory copy of the values it has read or written
/// </summary>
public abstract class DistributedCacheManager : CacheKeyService, IStaticCacheManager
{
    #region Fields

    protected readonly AppSettings _appSettings;
    protected readonly IDistributedCache _distributedCache;
    protected readonly ICacheKeyManager _localKeyManager;
    protected readonly IConcurrentCollection<object> _concurrentCollection;

    #endregion

    #region Ctor

    protected DistributedCacheManager(AppSettings appSettings,
        IDistributedCache distributedCache,
        ICacheKeyManager cacheKeyManager,
        IConcurrentCollection<object> concurrentCollection)
    {
        _appSettings = appSettings;
        _distributedCache = distributedCache;
        _localKeyManager = cacheKeyManager;
        _concurrentCollection = concurrentCollection;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Keep the value in this instance until it expires
    /// </summary>
    protected virtual void SetInstanceData(string key, object value, int cacheTime)
    {
        _concurrentCollection.Add(key, (value, DateTime.UtcNow.AddMinutes(cacheTime)));
        _localKeyManager.AddKey(key);
    }

    /// <summary>
    /// Remove an item from the distributed cache (and from this instance)
    /// </summary>
    /// <param name="key">Cache key</param>
    /// <param name="removeFromInstance">Whether to remove the in-memory copy too</param>
    protected virtual async Task RemoveAsync(string key, bool removeFromInstance = true)
    {
        await _distributedCache.RemoveAsync(key);
        _localKeyManager.RemoveKey(key);

        if (removeFromInstance)
            _concurrentCollection.Remove(key);
    }

    /// <summary>
    /// Clear all data of this instance
    /// </summary>
    protected virtual void ClearInstanceData()
    {
        _concurrentCollection.Clear();
        _localKeyManager.Clear();
    }

    /// <summary>
    /// Remove the data of this instance by key prefix
    /// </summary>
    /// <returns>The removed keys</returns>
    protected virtual IEnumerable<string> RemoveByPrefixInstanceData(string prefix)
    {
        _concurrentCollection.RemoveByPrefix(prefix);

        return _localKeyManager.RemoveByPrefix(prefix);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Get a cached item; on a miss load it and cache it
    /// </summary>
    public virtual async Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire)
    {
        if (key.CacheTime <= 0)
            return await acquire();

        if (_concurrentCollection.TryGetValue(key.Key, out var data)
            && data is ValueTuple<object, DateTime> item && item.Item2 > DateTime.UtcNow)
            return (T)item.Item1;

        var json = await _distributedCache.GetStringAsync(key.Key);
        if (!string.IsNullOrEmpty(json))
        {
            var value = JsonConvert.DeserializeObject<T>(json);
            SetInstanceData(key.Key, value, key.CacheTime);

            return value;
        }

        var result = await acquire();
        if (result == null)
            return result;

        await _distributedCache.SetStringAsync(key.Key, JsonConvert.SerializeObject(result),
            new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(key.CacheTime) });
        SetInstanceData(key.Key, result, key.CacheTime);

        return result;
    }

    /// <summary>
    /// Remove the value with the specified key from the cache
    /// </summary>
    public virtual async Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters)
    {
        await RemoveAsync(PrepareKeyForDefaultCache(cacheKey, cacheKeyParameters).Key);
    }

    /// <summary>
    /// Remove items by cache key prefix
    /// </summary>
    public abstract Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters);

    /// <summary>
    /// Clear all cache data
    /// </summary>
    public abstract Task ClearAsync();

    #endregion
}
