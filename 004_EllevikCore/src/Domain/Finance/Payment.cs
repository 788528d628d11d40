using System;

namespace Ellevik.Core.Domain.Finance;

/// <summary>
/// 合同收付款计划
/// </summary>
public partial class Payment : BaseEntity
{
    /// <summary>
    /// 付款方式
    /// </summary>
    public int PaymentMethodId { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 合同
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 收付款进度
    /// </summary>
    public int ProgressPaymentId { get; set; }

    /// <summary>
    /// 物流（应收运费）
    /// </summary>
    public int LogisticsId { get; set; }

    /// <summary>
    /// 应收金额
    /// </summary>
    public decimal FreightPremium { get; set; }

    /// <summary>
    /// 已收金额
    /// </summary>
    public decimal TotalMoney { get; set; }

    /// <summary>
    /// 账期
    /// </summary>
    public int Deadline { get; set; }

    /// <summary>
    /// 是否使用固定定金
    /// </summary>
    public bool FixedDepositEnabled { get; set; }

    /// <summary>
    /// 固定定金金额
    /// </summary>
    public decimal FixedDepositMoney { get; set; }

    /// <summary>
    /// 说明
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    public DateTime ModifiedUtc { get; set; }
}
