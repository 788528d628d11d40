using Ellevik.Core.Domain.Topics;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Topics.Caching;

/// <summary>
/// Represents a topic cache event consumer
/// </summary>
public class TopicCacheEventConsumer : CacheEventConsumer<Topic>
{
    #region Methods

    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(Topic entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs for Topic events. No extra keys are removed here for any
        // event type.
        await base.ClearCacheAsync(entity, entityEventType);
    }

    #endregion
}
