/*
 * Ties SupplierProduct entity events to the shared cache clearing, with an override that only
 * awaits the base ClearCacheAsync.
 */
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Suppliers.Caching;

public class SupplierProductCacheEventConsumer : CacheEventConsumer<SupplierProduct>
{
    protected override async Task ClearCacheAsync(SupplierProduct entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
