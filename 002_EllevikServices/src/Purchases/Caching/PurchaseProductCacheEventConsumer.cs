using Ellevik.Core.Domain.Purchases;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Purchases.Caching;

/// <summary>
/// Represents a purchase product cache event consumer
/// </summary>
public class PurchaseProductCacheEventConsumer : CacheEventConsumer<PurchaseProduct>
{
    /// <summary>
    /// For a purchase product change, this clears only what the base consumer clears.
    /// </summary>
    protected override async Task ClearCacheAsync(PurchaseProduct entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
