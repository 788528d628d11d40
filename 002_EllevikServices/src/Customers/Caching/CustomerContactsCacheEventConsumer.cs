using System.Threading.Tasks;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers.Caching;

/// <summary>
/// Represents the customer contacts cache event consumer
/// </summary>
public class CustomerContactsCacheEventConsumer : Ellevik.Services.Caching.CacheEventConsumer<CustomerContacts>
{
    /// <summary>
    /// Adds nothing to the base clearing; contact events clear only what the base consumer clears.
    /// </summary>
    protected override async Task ClearCacheAsync(CustomerContacts entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
