/*
 * Ties Supplier entity events to the shared cache clearing, with an override that only awaits the
 * base ClearCacheAsync.
 */
using Ellevik.Services.Caching;

namespace Ellevik.Services.Suppliers.Caching;

public class
    SupplierCacheEventConsumer : CacheEventConsumer<Core
    .Domain.Suppliers.Supplier>
{
    protected override async Task ClearCacheAsync(Core.Domain.Suppliers.Supplier entity,
        EntityEventType entityEventType)
    {
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
