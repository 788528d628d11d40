/*
 * Clears cached data when an Order changes, passing every event unchanged to the base cache event
 * consumer.
 */
using System.Threading.Tasks;
using Ellevik.Core.Domain.Orders;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Orders.Caching;

public class OrderCacheEventConsumer : CacheEventConsumer<Order> {
    protected override async Task ClearCacheAsync(Order entity, EntityEventType entityEventType) {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
