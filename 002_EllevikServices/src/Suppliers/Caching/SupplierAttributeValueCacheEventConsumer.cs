/*
 * Ties SupplierAttributeValue entity events to the shared cache clearing, with an override that
 * only awaits the base ClearCacheAsync.
 */
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Suppliers.Caching;

public class SupplierAttributeValueCacheEventConsumer : CacheEventConsumer<SupplierAttributeValue>
{
    protected override async Task ClearCacheAsync(SupplierAttributeValue entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
