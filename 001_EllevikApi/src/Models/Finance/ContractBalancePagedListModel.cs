using System.Collections.Generic;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Finance;

/// <summary>
/// 合同应收款分页列表模型（响应）
/// </summary>
public record ContractBalancePagedListModel : BasePagedModel
{
    /// <summary>
    /// 业务员选项列表
    /// </summary>
    public Dictionary<string, int> SalesList { get; set; }

    /// <summary>
    /// 总金额
    /// </summary>
    public decimal TotalMoneySum { get; set; }

    /// <summary>
    /// 运费差价
    /// </summary>
    public decimal FreightPremiumSum { get; set; }

    /// <summary>
    /// 已收款
    /// </summary>
    public decimal ReceivedAmountSum { get; set; }

    /// <summary>
    /// 未收款数
    /// </summary>
    public decimal BalanceSum { get; set; }

    /// <summary>
    /// 货币代码
    /// </summary>
    public string CurrencyCode { get; set; }
}
