using Ellevik.Core.Domain.Purchases;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Purchases.Caching;

/// <summary>
/// Represents a purchase cache event consumer
/// </summary>
public class PurchaseCacheEventConsumer : CacheEventConsumer<Purchase>
{
    /// <summary>
    /// For a purchase change, this clears only what the base consumer clears.
    /// </summary>
    protected override async Task ClearCacheAsync(Purchase entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
