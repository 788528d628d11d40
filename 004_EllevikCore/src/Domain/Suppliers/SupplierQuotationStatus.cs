using System.ComponentModel;

namespace Ellevik.Core.Domain.Suppliers;

/// <summary>
/// 供应商报价单状态
/// </summary>
public enum SupplierQuotationStatus
{
    /// <summary>
    /// 草稿
    /// </summary>
    [Description("草稿")]
    Draft = 10,

    /// <summary>
    /// 已提交
    /// </summary>
    [Description("已提交")]
    Submit = 20,

    /// <summary>
    /// 已作废
    /// </summary>
    [Description("已作废")]
    Cancel = 30,
}
