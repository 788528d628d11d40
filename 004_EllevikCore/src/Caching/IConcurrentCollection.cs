using System.Collections.Generic;

namespace Ellevik.Core.Caching;

/// <summary>
/// 线程安全的键值集合（支持按前缀移除）
/// </summary>
public partial interface IConcurrentCollection<TValue>
{
    /// <summary>
    /// 全部键
    /// </summary>
    IEnumerable<string> Keys { get; }

    /// <summary>
    /// 取值
    /// </summary>
    bool TryGetValue(string key, out TValue value);

    /// <summary>
    /// 添加或替换
    /// </summary>
    void Add(string key, TValue value);

    /// <summary>
    /// 移除
    /// </summary>
    void Remove(string key);

    /// <summary>
    /// 清空
    /// </summary>
    void Clear();

    /// <summary>
    /// 按前缀移除，返回被移除的键
    /// </summary>
    IEnumerable<string> RemoveByPrefix(string prefix);
}
