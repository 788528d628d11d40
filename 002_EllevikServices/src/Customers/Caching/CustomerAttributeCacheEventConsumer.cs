/*
 * Passes CustomerAttribute entity events to the shared base cache consumer without clearing any
 * extra keys.
 */
using System.Threading.Tasks;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers.Caching;

/// <summary>
/// Represents the customer attribute cache event consumer
/// </summary>
public class CustomerAttributeCacheEventConsumer : Ellevik.Services.Caching.CacheEventConsumer<CustomerAttribute>
{
    protected override async Task ClearCacheAsync(CustomerAttribute entity, EntityEventType entityEventType)
    {
        // Unlike the Customer consumer, a Delete event removes no prefix here.
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
