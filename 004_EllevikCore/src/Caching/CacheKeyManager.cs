using System.Collections.Generic;

namespace Ellevik.Core.Caching;

/// <summary>
/// 缓存键管理
/// </summary>
public partial class CacheKeyManager : ICacheKeyManager
{
    #region Fields

    private readonly IConcurrentCollection<byte> _keys;

    #endregion

    #region Ctor

    public CacheKeyManager(IConcurrentCollection<byte> keys)
    {
        _keys = keys;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 全部键
    /// </summary>
    public IEnumerable<string> Keys => _keys.Keys;

    /// <summary>
    /// 添加键
    /// </summary>
    public void AddKey(string key) => _keys.Add(key, default);

    /// <summary>
    /// 移除键
    /// </summary>
    public void RemoveKey(string key) => _keys.Remove(key);

    /// <summary>
    /// 清空
    /// </summary>
    public void Clear() => _keys.Clear();

    /// <summary>
    /// 按前缀移除键，返回被移除的键
    /// </summary>
    public IEnumerable<string> RemoveByPrefix(string prefix) => _keys.RemoveByPrefix(prefix);

    #endregion
}
