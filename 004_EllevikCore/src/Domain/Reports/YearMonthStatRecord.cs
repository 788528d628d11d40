namespace Ellevik.Core.Domain.Reports;

/// <summary>年月统计记录</summary>
public partial class YearMonthStatRecord : BaseEntity
{
    /// <summary>年月统计Id</summary>
    public int YearMonthStatId { get; set; }

    /// <summary>统计类型，如 Customer</summary>
    public string StatType { get; set; }

    /// <summary>关联对象Id</summary>
    public int AssoId { get; set; }

    /// <summary>键，如 Ending_Receivable</summary>
    public string Key { get; set; }

    /// <summary>值</summary>
    public decimal Value { get; set; }
}
