using System;

namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 合同费用
/// </summary>
public partial class ContractCharge : BaseEntity
{
    /// <summary>
    /// 合同标识
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 费用类型标识
    /// </summary>
    public int ChargeTypeId { get; set; }

    /// <summary>
    /// 是否收入
    /// </summary>
    public bool IsIncome { get; set; }

    /// <summary>
    /// 费用金额
    /// </summary>
    public decimal ChargeMoney { get; set; }

    /// <summary>
    /// 币种标识
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// 是否已付
    /// </summary>
    public bool Paid { get; set; }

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
