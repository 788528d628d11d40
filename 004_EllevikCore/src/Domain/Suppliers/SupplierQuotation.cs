using System;

namespace Ellevik.Core.Domain.Suppliers;

/// <summary>
/// 供应商报价单
/// </summary>
public partial class SupplierQuotation : BaseEntity
{
    /// <summary>
    /// 供应商标识
    /// </summary>
    public int SupplierId { get; set; }

    /// <summary>
    /// 产品分类标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 币种标识
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// 区间最低价
    /// </summary>
    public decimal AreaMinPrice { get; set; }

    /// <summary>
    /// 区间最高价
    /// </summary>
    public decimal AreaMaxPrice { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 报价单状态标识
    /// </summary>
    public int SupplierQuotationStatusId { get; set; }

    /// <summary>
    /// 报价单状态
    /// </summary>
    public SupplierQuotationStatus SupplierQuotationStatus
    {
        get => (SupplierQuotationStatus)SupplierQuotationStatusId;
        set => SupplierQuotationStatusId = (int)value;
    }

    /// <summary>
    /// 创建人标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
