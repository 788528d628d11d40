using Ellevik.Core.Domain.Warehouses;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Warehouses.Caching
{
    /// <summary>
    /// Represents Warehouse cache event consumer (used for caching across several services)
    /// </summary>
    public class WarehouseCacheEventConsumer : CacheEventConsumer<Warehouse>
    {
        #region Methods

        /// <summary>
        /// Clear cache data
        /// </summary>
        /// <param name="entity">Entity</param>
        /// <param name="entityEventType">Entity event type</param>
        protected override async Task ClearCacheAsync(Warehouse entity, EntityEventType entityEventType)
        {
            // Only the base clearing runs for a Warehouse, on every event type. Keys tied to this
            // entity would be removed here.
            await base.ClearCacheAsync(entity, entityEventType);
        }

        #endregion Methods
    }
}
