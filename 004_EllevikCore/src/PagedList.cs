using System;
using System.Collections.Generic;
using System.Linq;

namespace Ellevik.Core;

/// <summary>
/// 分页列表
/// </summary>
public partial class PagedList<T> : List<T>, IPagedList<T>
{
    /// <summary>
    /// 对整个列表分页
    /// </summary>
    public PagedList(IList<T> source, int pageIndex, int pageSize)
        : this(source.Skip((int)Math.Min((long)pageIndex * Math.Max(pageSize, 1), int.MaxValue)).Take(Math.Max(pageSize, 1)).ToList(),
            pageIndex, pageSize, source.Count)
    {
    }

    /// <summary>
    /// 由已分好的一页与总记录数构造
    /// </summary>
    public PagedList(IList<T> items, int pageIndex, int pageSize, int totalCount)
    {
        PageSize = Math.Max(pageSize, 1);
        PageIndex = pageIndex;
        TotalCount = totalCount;
        TotalPages = TotalCount / PageSize + (TotalCount % PageSize > 0 ? 1 : 0);
        AddRange(items);
    }

    /// <summary>
    /// 页索引（从 0 开始）
    /// </summary>
    public int PageIndex { get; }

    /// <summary>
    /// 每页记录数
    /// </summary>
    public int PageSize { get; }

    /// <summary>
    /// 总记录数
    /// </summary>
    public int TotalCount { get; }

    /// <summary>
    /// 总页数
    /// </summary>
    public int TotalPages { get; }

    /// <summary>
    /// 是否有上一页
    /// </summary>
    public bool HasPreviousPage => PageIndex > 0;

    /// <summary>
    /// 是否有下一页
    /// </summary>
    public bool HasNextPage => PageIndex + 1 < TotalPages;
}
