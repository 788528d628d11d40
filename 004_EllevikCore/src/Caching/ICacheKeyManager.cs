using System.Collections.Generic;

namespace Ellevik.Core.Caching;

/// <summary>
/// 缓存键管理（记录本进程写入的键）
/// </summary>
public partial interface ICacheKeyManager
{
    /// <summary>
    /// 全部键
    /// </summary>
    IEnumerable<string> Keys { get; }

    /// <summary>
    /// 添加键
    /// </summary>
    void AddKey(string key);

    /// <summary>
    /// 移除键
    /// </summary>
    void RemoveKey(string key);

    /// <summary>
    /// 清空
    /// </summary>
    void Clear();

    /// <summary>
    /// 按前缀移除键，返回被移除的键
    /// </summary>
    IEnumerable<string> RemoveByPrefix(string prefix);
}
