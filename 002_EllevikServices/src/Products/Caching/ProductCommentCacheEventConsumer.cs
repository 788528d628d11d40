using Ellevik.Core.Domain.Products;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Products.Caching;

/// <summary>
/// Represents product comment cache event consumer
/// </summary>
public class ProductCommentCacheEventConsumer : CacheEventConsumer<ProductComment>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(ProductComment entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs. Comment changes remove no product cache keys.
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
