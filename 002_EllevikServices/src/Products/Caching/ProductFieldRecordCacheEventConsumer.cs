using Ellevik.Core.Domain.Products;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Products.Caching;

/// <summary>
/// Represents product field record cache event consumer
/// </summary>
public class ProductFieldRecordCacheEventConsumer : CacheEventConsumer<ProductFieldRecord>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(ProductFieldRecord entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs. Field record changes do not drop the product field list
        // keys.
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
