using System.Threading.Tasks;
using Ellevik.Core.Domain.Customers;

namespace Ellevik.Services.Customers.Caching;

/// <summary>
/// Represents the customer cache event consumer
/// </summary>
public class CustomerCacheEventConsumer : Ellevik.Services.Caching.CacheEventConsumer<Customer>
{
    protected override async Task ClearCacheAsync(Customer entity, EntityEventType entityEventType)
    {
        //clear models which depend on customer attributes
        if (entityEventType == EntityEventType.Delete)
        {
            // Runs only for deletes, before the base clearing; this consumer clears the attribute
            // prefix for no other event type.
            await RemoveByPrefixAsync(EllevikCustomerDefaults.CustomerAttributePrefix, entity);
        }

        await base.ClearCacheAsync(entity, entityEventType);
    }
}
