using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;

namespace Ellevik.Data;

/// <summary>
/// 实体仓储
/// </summary>
/// <typeparam name="TEntity">实体类型</typeparam>
public partial interface IRepository<TEntity> where TEntity : BaseEntity
{
    #region Methods

    /// <summary>
    /// 按标识获取实体；getCacheKey 返回缓存键时结果走静态缓存
    /// </summary>
    Task<TEntity> GetByIdAsync(int? id, Func<ICacheKeyService, CacheKey> getCacheKey = null, bool includeDeleted = true, bool useShortTermCache = false);

    /// <summary>
    /// 按 Gid 获取实体
    /// </summary>
    Task<TEntity> GetByGuidAsync(Guid gid, Func<IStaticCacheManager, CacheKey> getCacheKey = null, bool includeDeleted = true);

    /// <summary>
    /// 按标识列表获取实体
    /// </summary>
    Task<IList<TEntity>> GetByIdsAsync(IList<int> ids, bool includeDeleted = true);

    /// <summary>
    /// 获取全部实体
    /// </summary>
    Task<IList<TEntity>> GetAllAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null, bool includeDeleted = true);

    /// <summary>
    /// 分页获取实体
    /// </summary>
    Task<IPagedList<TEntity>> GetAllPagedAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null,
        int pageIndex = 0, int pageSize = int.MaxValue, bool getOnlyTotalCount = false, bool includeDeleted = true);

    /// <summary>
    /// 新增实体
    /// </summary>
    Task InsertAsync(TEntity entity, bool publishEvent = true);

    /// <summary>
    /// 新增实体列表
    /// </summary>
    Task InsertAsync(IList<TEntity> entities, bool publishEvent = true);

    /// <summary>
    /// 更新实体（总是写入全部列）
    /// </summary>
    Task UpdateAsync(TEntity entity, bool publishEvent = true, bool updateAllFields = true);

    /// <summary>
    /// 更新实体列表
    /// </summary>
    Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true);

    /// <summary>
    /// 删除实体（物理删除；软删除由服务设置 Deleted 后更新）
    /// </summary>
    Task DeleteAsync(TEntity entity, bool publishEvent = true);

    /// <summary>
    /// 删除实体列表
    /// </summary>
    Task DeleteAsync(IList<TEntity> entities, bool publishEvent = true);

    #endregion

    #region Properties

    /// <summary>
    /// 实体查询
    /// </summary>
    IQueryable<TEntity> Table { get; }

    #endregion
}
