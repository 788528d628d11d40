/*
 * Adds report-wide decimal totals and one currency code to the shared paged model for a shipment
 * report page.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Reports
{
    public record ShipmentReportPagedListModel : BasePagedModel
    {
        /// <summary>
        /// These totals are plain settable values, and this record computes none of them.
        /// </summary>
        public decimal ShippedQuantitySum { get; set; }

        public decimal NetWeightTotalSum { get; set; }

        public decimal ProductCostTotalSum { get; set; }

        public decimal ContractPriceTotalSum { get; set; }

        public string CurrencyCode { get; set; }
    }
}
