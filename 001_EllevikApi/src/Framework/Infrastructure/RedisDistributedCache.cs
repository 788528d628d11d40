/*
 * Implements IDistributedCache on Redis strings through IRedisConnectionWrapper, prefixing every
 * key with the configured instance name. Entry options are reduced to one fixed time-to-live, and
 * the synchronous members block on the async ones.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Ellevik.Core.Configuration;
using Ellevik.Services.Caching;
using Microsoft.Extensions.Caching.Distributed;
using StackExchange.Redis;

namespace Ellevik.Api.Framework.Infrastructure;

/// <summary>
/// 基于 Redis 的分布式缓存；键前加实例名，只支持绝对过期
/// </summary>
public partial class RedisDistributedCache : IDistributedCache
{
    #region Fields

    private readonly IRedisConnectionWrapper _connectionWrapper;
    private readonly string _instanceName;

    #endregion

    #region Ctor

    public RedisDistributedCache(IRedisConnectionWrapper connectionWrapper, AppSettings appSettings)
    {
        _connectionWrapper = connectionWrapper;
        // A null instance name becomes empty, so keys are then stored unprefixed.
        _instanceName = appSettings.Get<DistributedCacheConfig>().InstanceName ?? string.Empty;
    }

    #endregion

    #region Utilities

    private static TimeSpan? GetExpiry(DistributedCacheEntryOptions options)
    {
        // Relative expiry wins; otherwise an absolute expiry becomes the time remaining from now,
        // e.g. a moment ten minutes ahead gives a ten-minute TTL.
        if (options.AbsoluteExpirationRelativeToNow.HasValue)
            return options.AbsoluteExpirationRelativeToNow;

        if (options.AbsoluteExpiration.HasValue)
            return options.AbsoluteExpiration.Value - DateTimeOffset.UtcNow;

        // Sliding expiration, if set, is used as a plain TTL that reads do not renew; with no
        // option set the key gets no expiry.
        return options.SlidingExpiration;
    }

    #endregion

    #region Methods

    public async Task<byte[]> GetAsync(string key, CancellationToken token = default)
    {
        var database = await _connectionWrapper.GetDatabaseAsync();

        return await database.StringGetAsync(_instanceName + key);
    }

    public async Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default)
    {
        var database = await _connectionWrapper.GetDatabaseAsync();
        await database.StringSetAsync(_instanceName + key, value, GetExpiry(options));
    }

    /// <summary>
    /// Does nothing, so a refresh leaves the TTL unchanged.
    /// </summary>
    public Task RefreshAsync(string key, CancellationToken token = default) => Task.CompletedTask;

    public async Task RemoveAsync(string key, CancellationToken token = default)
    {
        var database = await _connectionWrapper.GetDatabaseAsync();
        await database.KeyDeleteAsync(_instanceName + key);
    }

    /// <summary>
    /// Blocks the calling thread until the Redis call completes.
    /// </summary>
    public byte[] Get(string key) => GetAsync(key).GetAwaiter().GetResult();

    public void Set(string key, byte[] value, DistributedCacheEntryOptions options) => SetAsync(key, value, options).GetAwaiter().GetResult();

    public void Refresh(string key)
    {
    }

    public void Remove(string key) => RemoveAsync(key).GetAwaiter().GetResult();

    #endregion
}
