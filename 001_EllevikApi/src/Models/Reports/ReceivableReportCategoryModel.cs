/*
 * Holds one report figure split into five optional string category values, each left null until
 * set.
 */
namespace Ellevik.Api.Models.Reports;

public record ReceivableReportCategoryModel
{
    public string? Carbattery { get; set; }

    public string? Newenergy { get; set; }

    public string? Lithiumbattery { get; set; }

    public string? ExternalNewenergy { get; set; }

    public string? ExternalLithiumBattery { get; set; }
}
