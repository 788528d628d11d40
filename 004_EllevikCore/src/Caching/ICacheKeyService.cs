namespace Ellevik.Core.Caching;

/// <summary>
/// 缓存键服务
/// </summary>
public partial interface ICacheKeyService
{
    /// <summary>
    /// 按参数生成用于默认缓存的缓存键
    /// </summary>
    CacheKey PrepareKeyForDefaultCache(CacheKey cacheKey, params object[] cacheKeyParameters);
}
