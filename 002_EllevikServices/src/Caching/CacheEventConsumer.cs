using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Events;
using Ellevik.Core.Infrastructure;
using Ellevik.Services.Events;

namespace Ellevik.Services.Caching;

/// <summary>
/// Represents the base entity cache event consumer: clears the entity's cache entries when it is inserted, updated or deleted
/// </summary>
public abstract partial class CacheEventConsumer<TEntity> :
    IConsumer<EntityInsertedEvent<TEntity>>,
    IConsumer<EntityUpdatedEvent<TEntity>>,
    IConsumer<EntityDeletedEvent<TEntity>>
    where TEntity : BaseEntity
{
    #region Fields

    protected readonly IStaticCacheManager _staticCacheManager;

    #endregion

    #region Ctor

    protected CacheEventConsumer()
    {
        _staticCacheManager = EngineContext.Current.Resolve<IStaticCacheManager>();
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Clear cache data: the entries under the entity's prefix, then the entity's own keys
    /// </summary>
    protected virtual async Task ClearCacheAsync(TEntity entity, EntityEventType entityEventType)
    {
        await RemoveByPrefixAsync(EllevikEntityCacheDefaults<TEntity>.Prefix);
        await ClearCacheAsync(entity);
    }

    /// <summary>
    /// Clear the cache entries of the entity (none by default)
    /// </summary>
    protected virtual Task ClearCacheAsync(TEntity entity)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Remove items by cache key prefix
    /// </summary>
    protected virtual async Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters)
    {
        await _staticCacheManager.RemoveByPrefixAsync(prefix, prefixParameters);
    }

    /// <summary>
    /// Remove the value with the specified key from the cache
    /// </summary>
    protected virtual async Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters)
    {
        await _staticCacheManager.RemoveAsync(cacheKey, cacheKeyParameters);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Handle entity inserted event
    /// </summary>
    public virtual async Task HandleEventAsync(EntityInsertedEvent<TEntity> eventMessage)
    {
        await ClearCacheAsync(eventMessage.Entity, EntityEventType.Insert);
    }

    /// <summary>
    /// Handle entity updated event
    /// </summary>
    public virtual async Task HandleEventAsync(EntityUpdatedEvent<TEntity> eventMessage)
    {
        await ClearCacheAsync(eventMessage.Entity, EntityEventType.Update);
    }

    /// <summary>
    /// Handle entity deleted event
    /// </summary>
    public virtual async Task HandleEventAsync(EntityDeletedEvent<TEntity> eventMessage)
    {
        await ClearCacheAsync(eventMessage.Entity, EntityEventType.Delete);
    }

    #endregion

    #region Nested

    /// <summary>
    /// Entity event type
    /// </summary>
    protected enum EntityEventType
    {
        Insert,
        Update,
        Delete
    }

    #endregion
}
