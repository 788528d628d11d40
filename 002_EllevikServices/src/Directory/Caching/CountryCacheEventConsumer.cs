/*
 * Ties Country entities into the generic cache-event consumer; its ClearCacheAsync override only
 * forwards the entity and event type to the base implementation.
 */
using Ellevik.Core.Domain.Directory;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Directory.Caching;

/// <summary>
/// Represents country cache event consumer
/// </summary>
public class CountryCacheEventConsumer : CacheEventConsumer<Country>
{
    protected override async Task ClearCacheAsync(Country entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
