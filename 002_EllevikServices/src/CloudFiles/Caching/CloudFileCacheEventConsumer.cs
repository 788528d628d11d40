using Ellevik.Core.Domain.CloudFiles;
using Ellevik.Services.Caching;

namespace Ellevik.Services.CloudFiles.Caching;

/// <summary>
/// Represents a cloudfile mapping cache event consumer
/// </summary>
public class CloudFileCacheEventConsumer : CacheEventConsumer<CloudFile>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    protected override async Task ClearCacheAsync(CloudFile entity, EntityEventType entityEventType)
    {
        // No CloudFile-specific keys are removed here, so only the base class clearing runs on
        // each entity event.
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
