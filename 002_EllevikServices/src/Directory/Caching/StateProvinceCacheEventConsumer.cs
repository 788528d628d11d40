/*
 * Ties StateProvince entities into the generic cache-event consumer; its ClearCacheAsync override
 * does no work of its own and forwards to the base implementation.
 */
using Ellevik.Core.Domain.Directory;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Directory.Caching;

/// <summary>
/// Represents state province cache event consumer
/// </summary>
public class StateProvinceCacheEventConsumer : CacheEventConsumer<StateProvince>
{
    protected override async Task ClearCacheAsync(StateProvince entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
