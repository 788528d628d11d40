/*
 * Clears cached data when an OrderProductBom changes, passing every event unchanged to the base
 * cache event consumer, with no keys of its own.
 */
using System.Threading.Tasks;
using Ellevik.Core.Domain.Orders;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Orders.Caching;

public class OrderProductBomCacheEventConsumer : CacheEventConsumer<OrderProductBom> {
    protected override async Task ClearCacheAsync(OrderProductBom entity, EntityEventType entityEventType) {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
