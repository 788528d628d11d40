using System;

namespace Ellevik.Core.Domain.Reports;

/// <summary>年月统计</summary>
public partial class YearMonthStat : BaseEntity
{
    /// <summary>站点Id</summary>
    public int StoreId { get; set; }

    /// <summary>年</summary>
    public int Year { get; set; }

    /// <summary>月</summary>
    public int Month { get; set; }

    /// <summary>业务员Id</summary>
    public int SalesId { get; set; }

    /// <summary>是否已完成</summary>
    public bool Complete { get; set; }

    /// <summary>最后修改时间（UTC）</summary>
    public DateTime LastModifiedUtc { get; set; }

    /// <summary>创建时间（UTC）</summary>
    public DateTime CreatedUtc { get; set; }
}
