/*
 * Carries a contract's detail for display: its identifiers, customer and sales names, dates, money
 * figures with currency and rate, status, and a list of page detail models as attributes. It holds
 * data only, and the constructor is its one piece of logic.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Contracts;

public record ContractDetailModel : BaseEllevikModel
{
    public string Gid { get; set; }
    public string ContractNo { get; set; }
    public string ContractBatch { get; set; }
    public string ContractName { get; set; }
    public string CustomerGid { get; set; }
    public string CustomerName { get; set; }
    public string SalesName { get; set; }
    /// <summary>
    /// Start and end dates are plain strings, unlike the nullable launch and completed dates and
    /// the non-null audit times, so no date parsing or validation happens here.
    /// </summary>
    public string StartDate { get; set; }
    public string EndDate { get; set; }
    public DateTime? LaunchDate { get; set; }
    public DateTime? CompletedDate { get; set; }
    public string DeliveryType { get; set; }
    public string TradeTerms { get; set; }
    public string CountryName { get; set; }
    public decimal TotalMoney { get; set; }
    public decimal FreightPremium { get; set; }
    public decimal ReceivedAmount { get; set; }
    public decimal GrossProfit { get; set; }
    public string CurrencyCode { get; set; }
    public string CurrencyName { get; set; }
    public decimal Rate { get; set; }
    public string Description { get; set; }
    public int ContractStatusId { get; set; }
    public string ContractStatus { get; set; }
    public DateTime ModifiedTime { get; set; }
    public DateTime CreatedTime { get; set; }
    
    public IList<PageDetailModel> ContractAttributes { get; set; }

    public ContractDetailModel()
    {
        // Starts the attribute list empty so code that adds to or iterates it right after
        // construction needs no null check, though the setter still accepts null.
        ContractAttributes = new List<PageDetailModel>();
    }
}
