using System;
using Ellevik.Core;

namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 分页列表模型基类
/// </summary>
public partial record BasePagedModel : BaseEllevikModel
{
    #region Fields

    private int _pageSize;

    #endregion

    #region Methods

    /// <summary>
    /// 载入分页信息；调用方未设置 DataSource 时以当前页数据填充
    /// </summary>
    public void LoadPagedList<T>(IPagedList<T> pagedList)
    {
        DataSource ??= pagedList;
        Page = pagedList.PageIndex + 1;
        PageSize = pagedList.PageSize;
        Total = pagedList.TotalCount;
    }

    #endregion

    #region Properties

    /// <summary>
    /// 页码（从 1 开始）
    /// </summary>
    public int Page { get; set; } = 1;

    /// <summary>
    /// 页索引（从 0 开始，由页码得出）
    /// </summary>
    public int PageIndex => Math.Max(Page - 1, 0);

    /// <summary>
    /// 每页记录数；不大于 0 表示不分页
    /// </summary>
    public int PageSize
    {
        get => _pageSize > 0 ? _pageSize : int.MaxValue;
        set => _pageSize = value;
    }

    /// <summary>
    /// 总记录数
    /// </summary>
    public int Total { get; set; }

    /// <summary>
    /// 当前页数据
    /// </summary>
    public object DataSource { get; set; }

    #endregion
}
