/*
 * Ties CurrentAccountType entities into the generic cache-event consumer; its override only
 * forwards the entity and event type to the base logic.
 */
using Ellevik.Core.Domain.Finance;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Finance.Caching;

/// <summary>
/// Represents CurrentAccountType cache event consumer
/// </summary>
public class CurrentAccountTypeCacheEventConsumer : CacheEventConsumer<CurrentAccountType>
{
    protected override async Task ClearCacheAsync(CurrentAccountType entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
