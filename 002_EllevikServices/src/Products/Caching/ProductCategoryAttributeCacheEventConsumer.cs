using Ellevik.Core.Domain.Products;
using Ellevik.Services.Caching;
using Ellevik.Services.Products.Parameters;

namespace Ellevik.Services.Products.Caching;

/// <summary>
/// Represents product category attribute cache event consumer
/// </summary>
public class ProductCategoryAttributeCacheEventConsumer : CacheEventConsumer<ProductCategoryAttribute>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(ProductCategoryAttribute entity, EntityEventType entityEventType)
    {
        // The attribute gives no product Id, so every product's field list is dropped by prefix.
        await RemoveByPrefixAsync(EllevikProductDefaults.ProductFieldListByIdPrefix);
        // The Gid uses "N" format, matching how the by-Gid key is built.
        await RemoveAsync(EllevikProductDefaults.ProductCategoryAttributeByGidKey, entity.Gid.ToString("N"));
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
