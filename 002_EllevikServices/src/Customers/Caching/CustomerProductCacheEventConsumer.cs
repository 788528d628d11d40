using System.Threading.Tasks;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers.Caching;

/// <summary>
/// Customer product cache event consumer (used for caching of presented customer products)
/// </summary>
public class CustomerProductCacheEventConsumer : Ellevik.Services.Caching.CacheEventConsumer<CustomerProduct>
{
    /// <summary>
    /// Adds nothing to the base clearing; product events clear only what the base consumer clears.
    /// </summary>
    protected override async Task ClearCacheAsync(CustomerProduct entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
