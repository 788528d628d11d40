/*
 * Holds the receivable report for one year, month and sales id: one figure set for all stores, one
 * for each of three stores, and received amounts as optional strings, both overall and per
 * currency.
 */
namespace Ellevik.Api.Models.Reports;

public record ReceivableReportDetailModel
{
    public int Year { get; set; }


    public int Month { get; set; }


    public int SalesId { get; set; }


    public ReceivableReportModel AllStore { get; set; }

    public ReceivableReportModel Store_dq { get; set; }

    public ReceivableReportModel Store_lx { get; set; }

    public ReceivableReportModel Store_ml { get; set; }


    public string? ReceivedAmount { get; set; }

    public string? ReceivedAmount_USD { get; set; }

    public string? ReceivedAmount_CNY { get; set; }

    public string? ReceivedAmount_EUR { get; set; }

    public string? ReceivedAmount_MYR { get; set; }


    /// <summary>
    /// Each of the four store figure sets is created up front, so a new instance can have its
    /// fields filled without null checks.
    /// </summary>
    public ReceivableReportDetailModel()
    {
        AllStore = new ReceivableReportModel();
        Store_dq = new ReceivableReportModel();
        Store_lx = new ReceivableReportModel();
        Store_ml = new ReceivableReportModel();
    }
}
