/*
 * Ties CurrentAccount entities into the generic cache-event consumer; its override only forwards
 * the entity and event type to the base logic.
 */
using Ellevik.Core.Domain.Finance;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Finance.Caching;

/// <summary>
/// Represents current account cache event consumer
/// </summary>
public class CurrentAccountCacheEventConsumer : CacheEventConsumer<CurrentAccount>
{
    protected override async Task ClearCacheAsync(CurrentAccount entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
