/*
 * Handles cache clearing for Address entity events by passing them unchanged to the shared base
 * consumer.
 */
using System.Threading.Tasks;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers.Caching;

/// <summary>
/// Represents the address cache event consumer
/// </summary>
public class AddressCacheEventConsumer : Ellevik.Services.Caching.CacheEventConsumer<Address>
{
    protected override async Task ClearCacheAsync(Address entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs, whatever the event type.
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
