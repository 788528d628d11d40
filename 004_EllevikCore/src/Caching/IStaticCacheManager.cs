using System;
using System.Threading.Tasks;

namespace Ellevik.Core.Caching;

/// <summary>
/// 静态缓存管理（跨请求）
/// </summary>
public partial interface IStaticCacheManager : ICacheKeyService
{
    /// <summary>
    /// 取缓存项，不存在时加载并缓存
    /// </summary>
    Task<T> GetAsync<T>(CacheKey key, Func<Task<T>> acquire);

    /// <summary>
    /// 移除缓存项
    /// </summary>
    Task RemoveAsync(CacheKey cacheKey, params object[] cacheKeyParameters);

    /// <summary>
    /// 按前缀移除缓存项
    /// </summary>
    Task RemoveByPrefixAsync(string prefix, params object[] prefixParameters);

    /// <summary>
    /// 清除全部缓存
    /// </summary>
    Task ClearAsync();
}
