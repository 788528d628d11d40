/*
 * Both SelectAwait overloads await the selector for one item before taking the next, so selector
 * calls never overlap and results keep source order. Nothing runs until the returned stream is
 * iterated.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace System.Linq;

/// <summary>
/// 异步枚举扩展
/// </summary>
public static class AsyncEnumerableExtensions
{
    /// <summary>
    /// 逐个以异步选择器投影（依次执行）
    /// </summary>
    public static async IAsyncEnumerable<TResult> SelectAwait<TSource, TResult>(this IEnumerable<TSource> source,
        Func<TSource, ValueTask<TResult>> selector)
    {
        foreach (var item in source)
            yield return await selector(item);
    }

    /// <summary>
    /// 逐个以异步选择器投影（依次执行）
    /// </summary>
    public static async IAsyncEnumerable<TResult> SelectAwait<TSource, TResult>(this IAsyncEnumerable<TSource> source,
        Func<TSource, ValueTask<TResult>> selector)
    {
        await foreach (var item in source)
            yield return await selector(item);
    }

    /// <summary>
    /// 转为列表
    /// </summary>
    public static Task<List<TSource>> ToListAsync<TSource>(this IEnumerable<TSource> source)
    {
        // The list is built synchronously before the task is returned, so the task is always
        // already complete.
        return Task.FromResult(source.ToList());
    }
}
