using System;

namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 合同折扣
/// </summary>
public partial class ContractDiscount : BaseEntity
{
    /// <summary>
    /// 合同标识
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 折扣标识
    /// </summary>
    public int DiscountId { get; set; }

    /// <summary>
    /// 折扣金额
    /// </summary>
    public decimal DiscountMoney { get; set; }

    /// <summary>
    /// 币种标识
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 创建人标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
