using System;
using System.Threading.Tasks;

namespace Ellevik.Core.Caching;

/// <summary>
/// 短期缓存管理（请求内）
/// </summary>
public partial interface IShortTermCacheManager
{
    /// <summary>
    /// 取缓存项，不存在时加载并缓存
    /// </summary>
    Task<T> GetAsync<T>(Func<Task<T>> acquire, CacheKey cacheKey, params object[] cacheKeyParameters);
}
