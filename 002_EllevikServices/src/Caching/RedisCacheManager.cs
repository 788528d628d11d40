using Ellevik.Core.Caching;
using Ellevik.Core.Configuration;
using Ellevik.Core.Infrastructure;
using Microsoft.Extensions.Caching.Distributed;
using StackExchange.Redis;

namespace Ellevik.Services.Caching;

/// <summary>
/// Represents Redis cache manager
/// </summary>
public class RedisCacheManager : DistributedCacheManager
{
    #region Fields

    private readonly IRedisConnectionWrapper _connectionWrapper;

    #endregion

    #region Ctor

    public RedisCacheManager(AppSettings appSettings, IDistributedCache distributedCache,
        IRedisConnectionWrapper connectionWrapper, ICacheKeyManager cacheKeyManager,
        IConcurrentCollection<object> concurrentCollection) :
        base(appSettings, distributedCache, cacheKeyManager, concurrentCollection)
    {
        _connectionWrapper = connectionWrapper;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Gets all cache keys by specified pattern on the redis server
    /// </summary>
    /// <param name="endPoint">The connection end point</param>
    /// <param name="prefix">Cache key prefix; pass null to get all keys</param>
    /// <returns>List of cache keys</returns>
    protected virtual async Task<IEnumerable<RedisKey>> GetKeysAsync(System.Net.EndPoint endPoint, string prefix = null)
    {
        var server = await _connectionWrapper.GetServerAsync(endPoint);
        var database = await _connectionWrapper.GetDatabaseAsync();
        // An empty or null prefix passes a null pattern, which lists every key in the database.
        // Otherwise a trailing * turns the prefix into a glob.
        var keys = server.KeysAsync(database.Database, string.IsNullOrEmpty(prefix) ? null : $"{prefix}*");

        // The whole async key enumeration is collected into memory before returning.
        return await keys.ToListAsync();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Remove items by cache key prefix
    /// </summary>
    /// <param name="prefix">Cache key prefix</param>
    /// <param name="prefixParameters">Parameters to create cache key prefix</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public override async Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters)
    {
        // This formatted prefix has no instance name. It is used as-is for the in-memory removal
        // at the end.
        prefix = PrepareKeyPrefix(prefix, prefixParameters);

        var database = await _connectionWrapper.GetDatabaseAsync();
        // Stored Redis keys start with the configured instance name, so the search pattern must
        // include it. A null name counts as empty.
        var instanceName = _appSettings.Get<DistributedCacheConfig>().InstanceName ?? string.Empty;

        //we should execute it in this way until https://github.com/StackExchange/StackExchange.Redis/issues/243 released
        //or use IDistributedCache.RemoveAsync() for each key (but it'll be very slow)
        foreach (var endPoint in await _connectionWrapper.GetEndPointsAsync())
        {
            // Keys are listed per endpoint because each server in the connection holds its own
            // keys.
            var keys = await GetKeysAsync(endPoint, instanceName + prefix);
            // All keys found on this endpoint are deleted in a single synchronous call.
            database.KeyDelete(keys.ToArray());
        }

        //clear the data from the memory
        RemoveByPrefixInstanceData(prefix);
    }

    /// <summary>
    /// Clear all cache data
    /// </summary>
    public override async Task ClearAsync()
    {
        // The Redis data is flushed first, then the in-memory copy is cleared.
        await _connectionWrapper.FlushDatabaseAsync();

        ClearInstanceData();
    }

    #endregion
}
