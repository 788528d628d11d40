/*
 * Wraps a ConcurrentDictionary keyed by string so that several threads can add, remove and look up
 * entries; Add overwrites any existing value and Remove ignores missing keys.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Ellevik.Core.Caching;

/// <summary>
/// 内存中的线程安全键值集合
/// </summary>
public partial class ConcurrentCollection<TValue> : IConcurrentCollection<TValue>
{
    #region Fields

    private readonly ConcurrentDictionary<string, TValue> _items = new();

    #endregion

    #region Methods

    /// <summary>
    /// 全部键
    /// </summary>
    public IEnumerable<string> Keys => _items.Keys;

    /// <summary>
    /// 取值
    /// </summary>
    public bool TryGetValue(string key, out TValue value) => _items.TryGetValue(key, out value);

    /// <summary>
    /// 添加或替换
    /// </summary>
    public void Add(string key, TValue value) => _items[key] = value;

    /// <summary>
    /// 移除
    /// </summary>
    public void Remove(string key) => _items.TryRemove(key, out _);

    /// <summary>
    /// 清空
    /// </summary>
    public void Clear() => _items.Clear();

    /// <summary>
    /// 按前缀移除，返回被移除的键
    /// </summary>
    public IEnumerable<string> RemoveByPrefix(string prefix)
    {
        // Matching ignores case, and a null prefix matches every key. Each match in the key
        // snapshot goes through TryRemove, and only keys this call actually removed are returned.
        // ToList makes the removal happen here rather than on later enumeration.
        return _items.Keys
            .Where(key => key.StartsWith(prefix ?? string.Empty, StringComparison.OrdinalIgnoreCase))
            .Where(key => _items.TryRemove(key, out _))
            .ToList();
    }

    #endregion
}
