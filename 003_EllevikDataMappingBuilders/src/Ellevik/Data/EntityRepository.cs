/*
 * Generic linq2db repository whose reads start from the data provider's Table query, optionally
 * narrowed by a soft-delete filter found by reflection. Single-entity reads go through the static
 * cache only when the caller supplies a cache key. Writes go to the data provider one entity at a
 * time and, unless suppressed, publish an inserted, updated or deleted event after each write. The
 * list overloads loop over the single-entity overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Events;

namespace Ellevik.Data;

/// <summary>
/// 基于 linq2db 的实体仓储
/// </summary>
/// <typeparam name="TEntity">实体类型</typeparam>
public partial class EntityRepository<TEntity> : IRepository<TEntity> where TEntity : BaseEntity
{
    #region Fields

    private readonly IEventPublisher _eventPublisher;
    private readonly IEllevikDataProvider _dataProvider;
    private readonly IStaticCacheManager _staticCacheManager;

    #endregion

    #region Ctor

    public EntityRepository(IEventPublisher eventPublisher,
        IEllevikDataProvider dataProvider,
        IStaticCacheManager staticCacheManager)
    {
        _eventPublisher = eventPublisher;
        _dataProvider = dataProvider;
        _staticCacheManager = staticCacheManager;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// 按 bool 属性取值筛选的查询条件（如 !Deleted、Gid == gid）
    /// </summary>
    protected static Expression<Func<TEntity, bool>> PropertyEquals(string propertyName, object value)
    {
        // Builds e => e.Property == value at runtime; Expression.Property throws if TEntity has no
        // such property, and the constant is typed to the property, so the value must match it,
        // such as a Guid for Gid.
        var entity = Expression.Parameter(typeof(TEntity), "e");
        var property = Expression.Property(entity, propertyName);
        return Expression.Lambda<Func<TEntity, bool>>(Expression.Equal(property, Expression.Constant(value, property.Type)), entity);
    }

    /// <summary>
    /// includeDeleted 为 false 且实体有 bool Deleted 属性时排除已删除
    /// </summary>
    protected virtual IQueryable<TEntity> AddDeletedFilter(IQueryable<TEntity> query, bool includeDeleted)
    {
        // Filters only when deleted rows are excluded and TEntity has a bool Deleted property; any
        // other entity, or a Deleted of another type, passes through unchanged.
        if (includeDeleted || typeof(TEntity).GetProperty("Deleted")?.PropertyType != typeof(bool))
            return query;

        return query.Where(PropertyEquals("Deleted", false));
    }

    /// <summary>
    /// 有缓存键时经静态缓存取值
    /// </summary>
    protected virtual async Task<TEntity> GetEntityAsync(Func<Task<TEntity>> acquire, CacheKey cacheKey)
    {
        // Without a cache key the database is queried on every call; with one, the static cache
        // manager decides whether acquire runs.
        if (cacheKey == null)
            return await acquire();

        return await _staticCacheManager.GetAsync(cacheKey, acquire);
    }

    #endregion

    #region Methods

    public virtual async Task<TEntity> GetByIdAsync(int? id, Func<ICacheKeyService, CacheKey> getCacheKey = null, bool includeDeleted = true, bool useShortTermCache = false)
    {
        // Null and 0 return null without touching the database or the cache.
        if (!id.HasValue || id.Value == 0)
            return null;

        var entityId = id.Value;

        return await GetEntityAsync(async () => await AddDeletedFilter(Table, includeDeleted).FirstOrDefaultAsync(e => e.Id == entityId),
            getCacheKey?.Invoke(_staticCacheManager));
    }

    public virtual async Task<TEntity> GetByGuidAsync(Guid gid, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true)
    {
        if (gid == Guid.Empty)
            return null;

        return await GetEntityAsync(async () => await AddDeletedFilter(Table, includeDeleted).FirstOrDefaultAsync(PropertyEquals("Gid", gid)),
            getCacheKey?.Invoke(_staticCacheManager));
    }

    public virtual async Task<IList<TEntity>> GetByIdsAsync(IList<int> ids, bool includeDeleted = true)
    {
        if (ids == null || !ids.Any())
            return new List<TEntity>();

        // One query loads all matches; the reordering that follows keeps duplicates and drops ids
        // with no row, so ids 5, 3, 5 with rows 3 and 5 found return 5, 3, 5.
        var entities = await AddDeletedFilter(Table, includeDeleted).Where(e => ids.Contains(e.Id)).ToListAsync();

        // 按传入标识的顺序返回
        return ids.Select(id => entities.FirstOrDefault(e => e.Id == id)).Where(e => e != null).ToList();
    }

    public virtual async Task<IList<TEntity>> GetAllAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, bool includeDeleted = true)
    {
        var query = AddDeletedFilter(Table, includeDeleted);

        // The caller's func receives the already filtered query, so its Where and OrderBy clauses
        // run in the database; a null func returns the filtered table as is.
        return await (func != null ? func(query) : query).ToListAsync();
    }

    public virtual async Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null,
        int pageIndex = 0, int pageSize = int.MaxValue, bool getOnlyTotalCount = false, bool includeDeleted = true)
    {
        var query = AddDeletedFilter(Table, includeDeleted);

        // Paging runs after func; with the defaults pageIndex 0 and pageSize int.MaxValue, one
        // page holds every row.
        return await (func != null ? func(query) : query).ToPagedListAsync(pageIndex, pageSize, getOnlyTotalCount);
    }

    public virtual async Task InsertAsync(TEntity entity, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entity);

        // The event is published only after the provider call completes, so a failed insert raises
        // no event.
        await _dataProvider.InsertEntityAsync(entity);

        if (publishEvent)
            await _eventPublisher.PublishAsync(new EntityInsertedEvent<TEntity>(entity));
    }

    /// <summary>
    /// Entities are inserted in sequence with one event each; no transaction is opened here, so a
    /// failure midway leaves the earlier entities written.
    /// </summary>
    public virtual async Task InsertAsync(IList<TEntity> entities, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entities);

        // 逐条插入，插入后各实体都有标识
        foreach (var entity in entities)
            await InsertAsync(entity, publishEvent);
    }

    public virtual async Task UpdateAsync(TEntity entity, bool publishEvent = true, bool updateAllFields = true)
    {
        ArgumentNullException.ThrowIfNull(entity);

        await _dataProvider.UpdateEntityAsync(entity);

        if (publishEvent)
            await _eventPublisher.PublishAsync(new EntityUpdatedEvent<TEntity>(entity));
    }

    public virtual async Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entities);

        foreach (var entity in entities)
            await UpdateAsync(entity, publishEvent);
    }

    public virtual async Task DeleteAsync(TEntity entity, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entity);

        await _dataProvider.DeleteEntityAsync(entity);

        if (publishEvent)
            await _eventPublisher.PublishAsync(new EntityDeletedEvent<TEntity>(entity));
    }

    public virtual async Task DeleteAsync(IList<TEntity> entities, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entities);

        foreach (var entity in entities)
            await DeleteAsync(entity, publishEvent);
    }

    #endregion

    #region Properties

    /// <summary>
    /// A new query is requested from the data provider each time this property is read.
    /// </summary>
    public virtual IQueryable<TEntity> Table => _dataProvider.GetTable<TEntity>();

    #endregion
}
