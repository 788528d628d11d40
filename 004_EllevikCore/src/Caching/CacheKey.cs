/*
 * Holds a cache key template, its prefixes and a lifetime in minutes; Create formats a copy of the
 * key and prefixes with the same arguments and leaves the template unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ellevik.Core.Caching;

/// <summary>
/// 缓存键
/// </summary>
public partial class CacheKey
{
    /// <summary>
    /// 默认缓存时间（分钟）
    /// </summary>
    public const int DefaultCacheTime = 60;

    /// <summary>
    /// 以键与前缀构造
    /// </summary>
    public CacheKey(string key, params string[] prefixes)
    {
        Key = key;
        // Null or empty prefixes are dropped.
        Prefixes.AddRange(prefixes.Where(prefix => !string.IsNullOrEmpty(prefix)));
    }

    /// <summary>
    /// 以格式化函数与参数生成新的缓存键（键与前缀都按参数格式化）
    /// </summary>
    public virtual CacheKey Create(Func<object, object> createCacheKeyParameters, params object[] keyObjects)
    {
        // Works on a copy so the template's Key and Prefixes list are never changed.
        var cacheKey = new CacheKey(Key, Prefixes.ToArray()) { CacheTime = CacheTime };
        if (!keyObjects.Any())
            return cacheKey;

        var parameters = keyObjects.Select(createCacheKeyParameters).ToArray();
        // Example: key "Ellevik.dept.byid.{0}" with 5 mapped to 5 gives "Ellevik.dept.byid.5"; a
        // prefix without placeholders comes out unchanged, and a placeholder index beyond the
        // arguments makes string.Format throw.
        cacheKey.Key = string.Format(cacheKey.Key, parameters);
        for (var i = 0; i < cacheKey.Prefixes.Count; i++)
            cacheKey.Prefixes[i] = string.Format(cacheKey.Prefixes[i], parameters);

        return cacheKey;
    }

    /// <summary>
    /// 键
    /// </summary>
    public string Key { get; protected set; }

    /// <summary>
    /// 前缀（按前缀清除时使用）
    /// </summary>
    public List<string> Prefixes { get; protected set; } = new();

    /// <summary>
    /// 缓存时间（分钟）
    /// </summary>
    public int CacheTime { get; set; } = DefaultCacheTime;
}
