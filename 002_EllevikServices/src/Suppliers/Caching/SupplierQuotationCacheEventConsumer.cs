/*
 * Ties SupplierQuotation entity events to the shared cache clearing, with an override that only
 * awaits the base ClearCacheAsync unchanged.
 */
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Suppliers.Caching;

public class
    SupplierQuotationCacheEventConsumer : CacheEventConsumer<Core.Domain.Suppliers.SupplierQuotation>
{
    protected override async Task ClearCacheAsync(SupplierQuotation entity, EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
