namespace Ellevik.Core.Caching;

/// <summary>
/// 实体缓存默认值
/// </summary>
public static partial class EllevikEntityCacheDefaults<TEntity> where TEntity : BaseEntity
{
    /// <summary>
    /// 实体类型名（小写）
    /// </summary>
    public static string EntityTypeName => typeof(TEntity).Name.ToLowerInvariant();

    /// <summary>
    /// 该实体全部缓存的前缀
    /// </summary>
    public static string Prefix => $"Ellevik.{EntityTypeName}.";

    /// <summary>
    /// 该实体"全部列表"缓存的前缀
    /// </summary>
    public static string AllPrefix => $"Ellevik.{EntityTypeName}.all.";
}
