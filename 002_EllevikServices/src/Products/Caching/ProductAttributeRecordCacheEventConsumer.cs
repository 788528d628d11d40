using Ellevik.Core.Domain.Products;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Products.Caching;

/// <summary>
/// Represents product attribute record cache event consumer
/// </summary>
public class ProductAttributeRecordCacheEventConsumer : CacheEventConsumer<ProductAttributeRecord>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(ProductAttributeRecord entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs. Attribute record changes remove none of the product field
        // list or BOM keys.
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
