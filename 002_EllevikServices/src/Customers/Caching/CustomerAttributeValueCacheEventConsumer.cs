using System.Threading.Tasks;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers.Caching;

/// <summary>
/// Represents the customer attribute value cache event consumer
/// </summary>
public class CustomerAttributeValueCacheEventConsumer : Ellevik.Services.Caching.CacheEventConsumer<CustomerAttributeValue>
{
    /// <summary>
    /// Adds nothing to the base clearing; attribute value events clear only what the base consumer
    /// clears.
    /// </summary>
    protected override async Task ClearCacheAsync(CustomerAttributeValue entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
