using System.Collections.Generic;

namespace Ellevik.Core;

/// <summary>
/// 分页列表
/// </summary>
public partial interface IPagedList<T> : IList<T>
{
    /// <summary>
    /// 页索引（从 0 开始）
    /// </summary>
    int PageIndex { get; }

    /// <summary>
    /// 每页记录数
    /// </summary>
    int PageSize { get; }

    /// <summary>
    /// 总记录数
    /// </summary>
    int TotalCount { get; }

    /// <summary>
    /// 总页数
    /// </summary>
    int TotalPages { get; }

    /// <summary>
    /// 是否有上一页
    /// </summary>
    bool HasPreviousPage { get; }

    /// <summary>
    /// 是否有下一页
    /// </summary>
    bool HasNextPage { get; }
}
