using Ellevik.Core.Domain.Products;
using Ellevik.Services.Caching;
using Ellevik.Services.Products.Parameters;

namespace Ellevik.Services.Products.Caching;

/// <summary>
/// Represents product cache event consumer
/// </summary>
public class ProductCacheEventConsumer : CacheEventConsumer<Product>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(Product entity, EntityEventType entityEventType)
    {
        // Field list and sub-product BOM are keyed by product Id, but the product entry is keyed
        // by Gid, so both identifiers are needed.
        // The prefix takes the field lists in every language and the parameters.
        await RemoveByPrefixAsync(EllevikProductDefaults.ProductFieldListByProductIdPrefix, entity.Id);
        // The "N" format must match the one used when the key was written, or this removal misses
        // the entry.
        await RemoveAsync(EllevikProductDefaults.ProductByGuidCacheKey, entity.Gid.ToString("N"));
        await RemoveAsync(EllevikProductDefaults.ProductSubProductBomCacheKey, entity.Id);
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
