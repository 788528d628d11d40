/*
 * Routes City change events to the shared cache-clearing logic, passing the entity and event type
 * to the base class unchanged.
 */
using Ellevik.Core.Domain.Directory;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Directory.Caching;

/// <summary>
/// Represents city cache event consumer
/// </summary>
public class CityCacheEventConsumer : CacheEventConsumer<City>
{
    protected override async Task ClearCacheAsync(City entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
