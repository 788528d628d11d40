using Ellevik.Core.Domain.Products;
using Ellevik.Services.Caching;
using Ellevik.Services.Products.Parameters;

namespace Ellevik.Services.Products.Caching;

/// <summary>
/// Represents product category cache event consumer
/// </summary>
public class ProductCategoryCacheEventConsumer : CacheEventConsumer<ProductCategory>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(ProductCategory entity, EntityEventType entityEventType)
    {
        // A category change gives no single product Id, so every product's field list is dropped
        // by prefix.
        await RemoveByPrefixAsync(EllevikProductDefaults.ProductFieldListByIdPrefix);
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
