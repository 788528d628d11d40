using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Ad;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Ad.Caching
{
    /// <summary>
    /// Represents the Advertising entity caching consumer
    /// </summary>
    public class AdvertisingCacheEventConsumer : CacheEventConsumer<Core.Domain.Ad.Advertising>
    {
        /// <summary>
        /// Asynchronously clear cache by entity event type
        /// </summary>
        /// <param name="entity">Entity</param>
        /// <param name="entityEventType">Entity event type</param>
        protected override async Task ClearCacheAsync(Core.Domain.Ad.Advertising entity, EntityEventType entityEventType)
        {
            // Only the clearing done by the base class for every entity event runs here; no other
            // Advertising keys are removed.
            await base.ClearCacheAsync(entity, entityEventType);
        }
    }
}
