using Ellevik.Core.Domain.Products;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Products.Caching;

/// <summary>
/// Represents product category attribute value cache event consumer
/// </summary>
public class ProductCategoryAttributeValueCacheEventConsumer : CacheEventConsumer<ProductCategoryAttributeValue>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(ProductCategoryAttributeValue entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs. Attribute value changes do not drop product field lists or
        // the category attribute by-Gid key.
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
