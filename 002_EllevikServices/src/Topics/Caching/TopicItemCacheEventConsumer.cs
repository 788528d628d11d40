using Ellevik.Core.Domain.Topics;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Topics.Caching;

/// <summary>
/// Represents a topic item cache event consumer
/// </summary>
public class TopicItemCacheEventConsumer : CacheEventConsumer<TopicItem>
{
    #region Methods

    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    protected override async Task ClearCacheAsync(TopicItem entity, EntityEventType entityEventType)
    {
        // Only the base clearing runs for TopicItem events. Nothing more is cleared for any event
        // type.
        await base.ClearCacheAsync(entity, entityEventType);
    }

    #endregion
}
