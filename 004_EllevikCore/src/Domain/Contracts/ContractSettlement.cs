namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 合同结算
/// </summary>
public partial class ContractSettlement : BaseEntity
{
    /// <summary>
    /// 合同标识
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 利润
    /// </summary>
    public decimal Profit { get; set; }

    /// <summary>
    /// 利润率
    /// </summary>
    public decimal ProfitRate { get; set; }

    /// <summary>
    /// 销售提成
    /// </summary>
    public decimal SalesCommissions { get; set; }
}
