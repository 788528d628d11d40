/*
 * Gives IQueryable asynchronous terminal operators by forwarding each one to the linq2db
 * AsyncExtensions method of the same name. It also adds a paging helper built from Count, Skip and
 * Take, and a null-tolerant Any for plain sequences. Because the class is declared in the
 * System.Linq namespace, these methods are visible wherever System.Linq is imported.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ellevik.Core;
using LinqToDB.Async;

namespace System.Linq;

/// <summary>
/// IQueryable 异步扩展（委托给 linq2db）
/// </summary>
public static class AsyncIQueryableExtensions
{
    /// <summary>
    /// 转为列表
    /// </summary>
    public static Task<List<TSource>> ToListAsync<TSource>(this IQueryable<TSource> source) =>
        AsyncExtensions.ToListAsync(source);

    /// <summary>
    /// 第一个元素或默认值
    /// </summary>
    public static Task<TSource> FirstOrDefaultAsync<TSource>(this IQueryable<TSource> source) =>
        AsyncExtensions.FirstOrDefaultAsync(source);

    /// <summary>
    /// 第一个满足条件的元素或默认值
    /// </summary>
    public static Task<TSource> FirstOrDefaultAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate) =>
        AsyncExtensions.FirstOrDefaultAsync(source, predicate);

    /// <summary>
    /// 唯一元素或默认值
    /// </summary>
    public static Task<TSource> SingleOrDefaultAsync<TSource>(this IQueryable<TSource> source) =>
        AsyncExtensions.SingleOrDefaultAsync(source);

    /// <summary>
    /// 唯一满足条件的元素或默认值
    /// </summary>
    public static Task<TSource> SingleOrDefaultAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate) =>
        AsyncExtensions.SingleOrDefaultAsync(source, predicate);

    /// <summary>
    /// 是否有元素
    /// </summary>
    public static Task<bool> AnyAsync<TSource>(this IQueryable<TSource> source) =>
        AsyncExtensions.AnyAsync(source);

    /// <summary>
    /// 元素个数
    /// </summary>
    public static Task<int> CountAsync<TSource>(this IQueryable<TSource> source) =>
        AsyncExtensions.CountAsync(source);

    /// <summary>
    /// 最大值
    /// </summary>
    public static Task<TSource> MaxAsync<TSource>(this IQueryable<TSource> source) =>
        AsyncExtensions.MaxAsync(source);

    /// <summary>
    /// 求和（int）
    /// </summary>
    public static Task<int> SumAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, int>> selector) =>
        AsyncExtensions.SumAsync(source, selector);

    /// <summary>
    /// 求和（decimal）
    /// </summary>
    public static Task<decimal> SumAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, decimal>> selector) =>
        AsyncExtensions.SumAsync(source, selector);

    /// <summary>
    /// 分页
    /// </summary>
    public static async Task<IPagedList<TSource>> ToPagedListAsync<TSource>(this IQueryable<TSource> source, int pageIndex, int pageSize, bool getOnlyTotalCount = false)
    {
        // A null query yields an empty page built without querying, rather than an exception.
        if (source == null)
            return new PagedList<TSource>(new List<TSource>(), pageIndex, pageSize);

        // 页大小至少为 1
        pageSize = Math.Max(pageSize, 1);

        // The total is counted over the whole query before paging, so it covers all matching rows;
        // when getOnlyTotalCount is true this is the only query run.
        var count = await source.CountAsync();

        var data = new List<TSource>();

        // The offset is computed in long and clamped to int.MaxValue so it cannot overflow:
        // pageIndex 3 with pageSize 20 skips 60 rows, while pageIndex 1 with pageSize int.MaxValue
        // exceeds the int range and is clamped.
        if (!getOnlyTotalCount)
            data.AddRange(await source.Skip((int)Math.Min((long)pageIndex * pageSize, int.MaxValue)).Take(pageSize).ToListAsync());

        // The page carries the full count, so callers can work out the number of pages even when
        // the data list is empty.
        return new PagedList<TSource>(data, pageIndex, pageSize, count);
    }

    /// <summary>
    /// 非空且有元素
    /// </summary>
    public static bool AnySafe<TSource>(this IEnumerable<TSource> source) =>
        source != null && source.Any();
}
