/*
 * Passes each SupplierContacts entity event to the shared cache clearing, with an override that
 * only awaits the base ClearCacheAsync unchanged.
 */
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Suppliers.Caching;

/// <summary>
/// Represents an SupplierContacts entity event consumer
/// </summary>
public class SupplierContactsCacheEventConsumer : CacheEventConsumer<SupplierContacts>
{
    protected override async Task ClearCacheAsync(SupplierContacts entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
