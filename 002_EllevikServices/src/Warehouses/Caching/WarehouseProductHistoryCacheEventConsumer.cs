using Ellevik.Core.Domain.Warehouses;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Warehouses.Caching;

/// <summary>
/// Represents a WarehouseProductHistory cache event consumer
/// </summary>
public class WarehouseProductHistoryCacheEventConsumer : CacheEventConsumer<WarehouseProductRecord>
{
    #region Methods

    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(WarehouseProductRecord entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs for WarehouseProductRecord events. Nothing is added for any
        // event type.
        await base.ClearCacheAsync(entity, entityEventType);
    }

    #endregion
}
