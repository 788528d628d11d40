/*
 * Holds the totals for one store scope: receivable sums and money amounts as optional strings,
 * order and shipped quantities as decimals, and a per-category breakdown for five of the figures.
 */
namespace Ellevik.Api.Models.Reports;

public record ReceivableReportModel
{
    public string? BeginingReceivableSum { get; set; }

    public string? ShippedContractTotalMoneySum { get; set; }

    public string? ReceivedAmountSum { get; set; }

    public string? ReceivableFreightSum { get; set; }

    public string? CompleteDifferenceSum { get; set; }

    public string? EndingReceivableSum { get; set; }

    /// <summary>
    /// The decimal quantities start at 0, while the string figures start as null.
    /// </summary>
    public decimal OrderQuantity { get; set; }

    public ReceivableReportCategoryModel OrderQuantityCategory { get; set; }

    public string? OrderAmount { get; set; }

    public ReceivableReportCategoryModel OrderAmountCategory { get; set; }

    public decimal ShippedQuantity { get; set; }

    public ReceivableReportCategoryModel ShippedQuantityCategory { get; set; }

    public string? ShippedAmount { get; set; }

    public ReceivableReportCategoryModel ShippedAmountCategory { get; set; }

    public string? ShippedCost { get; set; }

    public ReceivableReportCategoryModel ShippedCostCategory { get; set; }


    /// <summary>
    /// Each of the five category breakdowns is created here, so a new instance never has a null
    /// breakdown before one is assigned.
    /// </summary>
    public ReceivableReportModel()
    {
        OrderQuantityCategory = new ReceivableReportCategoryModel();
        OrderAmountCategory = new ReceivableReportCategoryModel();
        ShippedQuantityCategory = new ReceivableReportCategoryModel();
        ShippedAmountCategory = new ReceivableReportCategoryModel();
        ShippedCostCategory = new ReceivableReportCategoryModel();
    }
}
