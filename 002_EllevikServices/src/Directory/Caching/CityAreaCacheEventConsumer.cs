/*
 * Hooks CityArea changes into the shared cache-event handling; the override adds nothing and
 * passes each entity and event type to the base clearing logic.
 */
using Ellevik.Core.Domain.Directory;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Directory.Caching;

/// <summary>
/// Represents cityArea cache event consumer
/// </summary>
public class CityAreaCacheEventConsumer : CacheEventConsumer<CityArea>
{
    protected override async Task ClearCacheAsync(CityArea entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
