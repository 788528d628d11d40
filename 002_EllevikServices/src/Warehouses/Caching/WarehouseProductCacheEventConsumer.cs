using Ellevik.Core.Domain.Warehouses;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Warehouses.Caching;

/// <summary>
/// Represents a WarehouseProduct cache event consumer
/// </summary>
public class WarehouseProductCacheEventConsumer : CacheEventConsumer<WarehouseProduct>
{
    #region Methods

    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(WarehouseProduct entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs for WarehouseProduct events. No further cache entries are
        // removed here, whatever the event type.
        await base.ClearCacheAsync(entity, entityEventType);
    }

    #endregion
}
