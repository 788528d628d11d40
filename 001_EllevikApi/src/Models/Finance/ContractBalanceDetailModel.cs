using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Finance;

/// <summary>
/// 合同应收款详情模型（响应）
/// </summary>
public record ContractBalanceDetailModel : BaseEllevikModel
{
    /// <summary>
    /// 主键
    /// </summary>
    public string Gid { get; set; }

    /// <summary>
    /// 合同号
    /// </summary>
    public string ContractNo { get; set; }

    /// <summary>
    /// 批次号
    /// </summary>
    public string ContractBatch { get; set; }

    /// <summary>
    /// 合同名称
    /// </summary>
    public string ContractName { get; set; }

    /// <summary>
    /// 客户主键
    /// </summary>
    public string CustomerGid { get; set; }

    /// <summary>
    /// 客户名称
    /// </summary>
    public string CustomerName { get; set; }

    /// <summary>
    /// 业务员
    /// </summary>
    public string SalesName { get; set; }

    /// <summary>
    /// 交货方式
    /// </summary>
    public string DeliveryType { get; set; }

    /// <summary>
    /// 贸易条件
    /// </summary>
    public string TradeTerms { get; set; }

    /// <summary>
    /// 国家
    /// </summary>
    public string CountryName { get; set; }

    /// <summary>
    /// 总金额
    /// </summary>
    public decimal TotalMoney { get; set; }

    /// <summary>
    /// 运费差价
    /// </summary>
    public decimal FreightPremium { get; set; }

    /// <summary>
    /// 已收款
    /// </summary>
    public decimal ReceivedAmount { get; set; }

    /// <summary>
    /// 毛利率
    /// </summary>
    public decimal ProfitRate { get; set; }

    /// <summary>
    /// 利润
    /// </summary>
    public decimal Profit { get; set; }

    /// <summary>
    /// 货币代码
    /// </summary>
    public string CurrencyCode { get; set; }

    /// <summary>
    /// 货币名称
    /// </summary>
    public string CurrencyName { get; set; }

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// 业务员提成
    /// </summary>
    public decimal SalesCommissions { get; set; }

    /// <summary>
    /// 合同状态
    /// </summary>
    public string ContractStatus { get; set; }

    /// <summary>
    /// 单据列表
    /// </summary>
    public object OrderList { get; set; }

    /// <summary>
    /// 物流货代列表
    /// </summary>
    public object LogisticsFreightForwarderList { get; set; }

    /// <summary>
    /// 合同往来明细列表
    /// </summary>
    public object ContractCurrentAccountList { get; set; }
}
