/*
 * Clears cached data when an OrderProductAttributeValue changes, passing every event unchanged to
 * the base cache event consumer, which does all the clearing.
 */
using System.Threading.Tasks;
using Ellevik.Core.Domain.Orders;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Orders.Caching;

public class OrderProductAttributeValueCacheEventConsumer : CacheEventConsumer<OrderProductAttributeValue> {
    protected override async Task ClearCacheAsync(OrderProductAttributeValue entity, EntityEventType entityEventType) {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
