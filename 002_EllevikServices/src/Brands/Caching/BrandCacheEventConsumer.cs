using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Customers;
using Ellevik.Services.Caching;
using Ellevik.Services.Products.Parameters;
using System.Threading.Tasks;

namespace Ellevik.Services.Brands.Caching
{
    /// <summary>
    /// Represents a brand cache event consumer
    /// </summary>
    public class BrandCacheEventConsumer : CacheEventConsumer<Brand>
    {
        /// <summary>
        /// Clear cache data
        /// </summary>
        /// <param name="entity">Entity</param>
        /// <param name="entityEventType">Entity event type</param>
        protected override async Task ClearCacheAsync(Brand entity, EntityEventType entityEventType)
        {
            //clear products by brand identifier
            if (entityEventType != EntityEventType.Insert)
            {
                // Only updates and deletes clear the cached product field lists under this prefix,
                // and an insert leaves them in place. The base call then clears the brand's own
                // cache entries.
                await RemoveByPrefixAsync(EllevikProductDefaults.ProductFieldListByIdPrefix);
            }

            //cache
            await base.ClearCacheAsync(entity, entityEventType);
        }
    }
}
