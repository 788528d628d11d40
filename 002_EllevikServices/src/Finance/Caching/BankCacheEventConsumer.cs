/*
 * Ties Bank entities into the generic cache-event consumer; the override only forwards the entity
 * and event type to the base logic.
 */
using Ellevik.Core.Domain.Finance;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Finance.Caching;

/// <summary>
/// Represents bank cache event consumer
/// </summary>
public class BankCacheEventConsumer : CacheEventConsumer<Bank>
{
    protected override async Task ClearCacheAsync(Bank entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
