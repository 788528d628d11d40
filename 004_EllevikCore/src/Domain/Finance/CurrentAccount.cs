using System;

namespace Ellevik.Core.Domain.Finance;

/// <summary>
/// 资金流水（往来账）
/// </summary>
public partial class CurrentAccount : BaseEntity
{
    /// <summary>
    /// 唯一标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 流水号
    /// </summary>
    public string CurrentAccountNumber { get; set; }

    /// <summary>
    /// 金额
    /// </summary>
    public decimal Money { get; set; }

    /// <summary>
    /// 发生后账户余额
    /// </summary>
    public decimal Balance { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 流水类型
    /// </summary>
    public int CurrentAccountTypeId { get; set; }

    /// <summary>
    /// 银行账户
    /// </summary>
    public int BankId { get; set; }

    /// <summary>
    /// 币种
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// 是否收入
    /// </summary>
    public bool IsAccountIncome { get; set; }

    /// <summary>
    /// 收支类型
    /// </summary>
    public int IncomeExpenditureTypeId { get; set; }

    /// <summary>
    /// 客户
    /// </summary>
    public int CustomerId { get; set; }

    /// <summary>
    /// 领用业务员
    /// </summary>
    public int SalesId { get; set; }

    /// <summary>
    /// 是否已分配完毕
    /// </summary>
    public bool CompleteAllotment { get; set; }

    /// <summary>
    /// 未分配金额
    /// </summary>
    public decimal UnAllotmentAmount { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 借贷方向
    /// </summary>
    public int Type { get; set; }

    /// <summary>
    /// 转入的流水
    /// </summary>
    public int? ToCurrentAccountId { get; set; }

    /// <summary>
    /// 是否作废
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
