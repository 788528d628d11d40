using Ellevik.Core.Domain.Products;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Products.Caching;

/// <summary>
/// Represents manufacture cache event consumer
/// </summary>
public class ManufactureCacheEventConsumer : CacheEventConsumer<Manufacture>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(Manufacture entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs. No product cache keys are removed for a manufacture change.
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
