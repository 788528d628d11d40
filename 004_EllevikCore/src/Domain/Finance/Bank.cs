namespace Ellevik.Core.Domain.Finance;

/// <summary>
/// 银行账户
/// </summary>
public partial class Bank : BaseEntity
{
    /// <summary>
    /// 银行名称
    /// </summary>
    public string BankName { get; set; }

    /// <summary>
    /// 银行账号
    /// </summary>
    public string BankAccount { get; set; }

    /// <summary>
    /// 账户余额
    /// </summary>
    public decimal Money { get; set; }

    /// <summary>
    /// 币种
    /// </summary>
    public int CurrencyId { get; set; }
}
