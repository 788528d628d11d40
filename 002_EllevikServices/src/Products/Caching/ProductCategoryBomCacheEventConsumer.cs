using Ellevik.Core.Domain.Products;
using Ellevik.Services.Caching;
using Ellevik.Services.Products.Parameters;

namespace Ellevik.Services.Products.Caching;

/// <summary>
/// Represents product category BOM cache event consumer
/// </summary>
public class ProductCategoryBomCacheEventConsumer : CacheEventConsumer<ProductCategoryBom>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(ProductCategoryBom entity, EntityEventType entityEventType)
    {
        // A category BOM gives no single product Id, so every product's field list is dropped by
        // prefix.
        await RemoveByPrefixAsync(EllevikProductDefaults.ProductFieldListByIdPrefix);
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
