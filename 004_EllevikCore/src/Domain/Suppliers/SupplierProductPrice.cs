using System;

namespace Ellevik.Core.Domain.Suppliers;

/// <summary>
/// 供应商产品报价
/// </summary>
public partial class SupplierProductPrice : BaseEntity
{
    /// <summary>
    /// 报价单标识
    /// </summary>
    public int SupplierQuotationId { get; set; }

    /// <summary>
    /// 产品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 价格
    /// </summary>
    public decimal Price { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
