using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;

namespace Ellevik.Data;

/// <summary>
/// 数据提供程序
/// </summary>
public partial interface IEllevikDataProvider
{
    /// <summary>
    /// 创建数据库（不存在时）
    /// </summary>
    void CreateDatabase(string collation, int triesToConnect = 10);

    /// <summary>
    /// 初始化数据库（执行迁移建表）
    /// </summary>
    void InitializeDatabase();

    /// <summary>
    /// 新增实体并设置标识
    /// </summary>
    Task<TEntity> InsertEntityAsync<TEntity>(TEntity entity) where TEntity : BaseEntity;

    /// <summary>
    /// 更新实体
    /// </summary>
    Task UpdateEntityAsync<TEntity>(TEntity entity) where TEntity : BaseEntity;

    /// <summary>
    /// 删除实体
    /// </summary>
    Task DeleteEntityAsync<TEntity>(TEntity entity) where TEntity : BaseEntity;

    /// <summary>
    /// 批量新增实体
    /// </summary>
    Task BulkInsertEntitiesAsync<TEntity>(IEnumerable<TEntity> entities) where TEntity : BaseEntity;

    /// <summary>
    /// 实体查询
    /// </summary>
    IQueryable<TEntity> GetTable<TEntity>() where TEntity : BaseEntity;
}
