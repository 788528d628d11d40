/*
 * Pairs an optional date range with four decimal totals and a currency code for a paged sales
 * report.
 */
using Ellevik.Api.Framework.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Reports
{
    /// <summary>
    /// 业务报表数据模型
    /// </summary>
    public record SalesReportPagedListModel : BasePagedModel
    {
        /// <summary>
        /// Nullable, so either bound can be absent, unlike the non-nullable range of the pre-query
        /// model.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public decimal TotalMoneySum { get; set; }
        public decimal OrderTotalCostSum { get; set; }
        public decimal ReceivedAmountSum { get; set; }
        public decimal SalesCommissionsSum { get; set; }
        public string CurrencyCode { get; set; }
    }
}
