/*
 * Ties PaymentMethod entities into the generic cache-event consumer; its override only forwards
 * the entity and event type to the base logic.
 */
using Ellevik.Core.Domain.Finance;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Finance.Caching;

/// <summary>
/// Represents paymentMethod cache event consumer
/// </summary>
public class PaymentMethodCacheEventConsumer : CacheEventConsumer<PaymentMethod>
{
    protected override async Task ClearCacheAsync(PaymentMethod entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
