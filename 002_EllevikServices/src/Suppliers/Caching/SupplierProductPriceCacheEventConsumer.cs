/*
 * Ties SupplierProductPrice entity events to the shared cache clearing, with an override that only
 * awaits the base ClearCacheAsync.
 */
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Suppliers.Caching;

public class SupplierProductPriceCacheEventConsumer : CacheEventConsumer<SupplierProductPrice>
{
    protected override async Task ClearCacheAsync(SupplierProductPrice entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
