/*
 * Pairs a paged query's status and user id filter with three decimal totals and a currency code
 * for the receivable report.
 */
using Ellevik.Api.Framework.Models;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Reports
{
    /// <summary>
    /// 应收账款报表数据模型
    /// </summary>
    public record ReceivableReportPagedListModel : BasePagedModel
    {
        public int Status { get; set; }

        /// <summary>
        /// Defaults to null when not set, which differs from an empty array.
        /// </summary>
        public int[] UserinfoIds { get; set; }
        public decimal UndistributedMoneySum { get; set; }
        public decimal AdvancedDepositSum { get; set; }
        public decimal ContractReceivedAmountSum { get; set; }
        public string CurrencyCode { get; set; }
    }
}
