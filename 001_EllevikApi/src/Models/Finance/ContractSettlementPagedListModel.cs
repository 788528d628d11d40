/*
 * Paged settlement results plus summary decimals for total money, freight premium, received
 * amount, profit and sales commissions, with one currency code.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Finance;

public record ContractSettlementPagedListModel : BasePagedModel
{ 
    /// <summary>
    /// Being a Dictionary, each string key can appear only once.
    /// </summary>
    public Dictionary<string, int> SalesList { get; set; }
    public decimal TotalMoneySum { get; set; }
    public decimal FreightPremiumSum { get; set; }
    public decimal ReceivedAmountSum { get; set; }
    public decimal ProfitSum { get; set; }
    public decimal SalesCommissionsSum { get; set; }
    public string CurrencyCode { get; set; }
}
