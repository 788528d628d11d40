using System.Threading.Tasks;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers.Caching;

/// <summary>
/// Represents the customer log cache event consumer
/// </summary>
public class CustomerLogCacheEventConsumer : Ellevik.Services.Caching.CacheEventConsumer<CustomerLog>
{
    /// <summary>
    /// Only delegates to the base consumer; log events clear exactly what the base class clears.
    /// </summary>
    protected override async Task ClearCacheAsync(CustomerLog entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
