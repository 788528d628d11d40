using Ellevik.Core.Domain.Products;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Products.Caching;

/// <summary>
/// Represents product BOM cache event consumer
/// </summary>
public class ProductBomCacheEventConsumer : CacheEventConsumer<ProductBom>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(ProductBom entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs. The sub-product BOM key is removed by the product consumer,
        // not here.
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
