using Ellevik.Core.Domain.Common;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Common.Caching;

/// <summary>
/// Represents a GenericAttributeRecord mapping cache event consumer
/// </summary>
public class GenericAttributeRecordCacheEventConsumer : CacheEventConsumer<GenericAttributeRecord>
{
    /// <summary>
    /// Clear cache data
    /// </summary>
    /// <param name="entity">Entity</param>
    /// <param name="entityEventType">Entity event type</param>
    protected override async Task ClearCacheAsync(GenericAttributeRecord entity, EntityEventType entityEventType)
    {
        // This consumer adds no keys of its own, so only the base class clearing for
        // GenericAttributeRecord runs on each entity event.
        await base.ClearCacheAsync(entity, entityEventType);
    }
}
