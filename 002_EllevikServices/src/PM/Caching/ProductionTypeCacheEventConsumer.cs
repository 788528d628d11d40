using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Authentication;
using Ellevik.Core.Domain.PM;
using Ellevik.Services.Caching;

namespace Ellevik.Services.PM.Caching
{
    /// <summary>
    /// Represents a production type cache event consumer
    /// </summary>
    public class ProductionTypeCacheEventConsumer : CacheEventConsumer<ProductionType>
    {
        /// <summary>
        /// Clear cache data
        /// </summary>
        /// <param name="entity">Production type</param>
        /// <param name="entityEventType">Entity event type</param>
        protected override async System.Threading.Tasks.Task ClearCacheAsync(ProductionType entity, EntityEventType entityEventType)
        {
            // Adds nothing to the base clearing, so a ProductionType insert, update or delete
            // clears only what the base consumer clears.
            await base.ClearCacheAsync(entity, entityEventType);
        }
    }
}
