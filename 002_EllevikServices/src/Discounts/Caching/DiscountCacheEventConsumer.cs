using Ellevik.Core.Domain.Discounts;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Discounts.Caching;

/// <summary>
/// Represents discount cache event consumer
/// </summary>
public class DiscountCacheEventConsumer : CacheEventConsumer<Discount>
{
    protected override async Task ClearCacheAsync(Discount entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
