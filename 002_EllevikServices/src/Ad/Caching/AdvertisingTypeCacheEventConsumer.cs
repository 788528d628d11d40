using System.Threading.Tasks;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Ad.Caching
{
    /// <summary>
    /// Represents the Advertising type entity caching consumer
    /// </summary>
    public class AdvertisingTypeCacheEventConsumer : CacheEventConsumer<Core.Domain.Ad.AdvertisingType>
    {
        /// <summary>
        /// Asynchronously clear cache by entity event type
        /// </summary>
        /// <param name="entity">Entity</param>
        /// <param name="entityEventType">Entity event type</param>
        protected override async Task ClearCacheAsync(Core.Domain.Ad.AdvertisingType entity, EntityEventType entityEventType)
        {
            // Only the clearing done by the base class runs here; no other advertising type keys
            // are removed.
            await base.ClearCacheAsync(entity, entityEventType);
        }
    }
}
