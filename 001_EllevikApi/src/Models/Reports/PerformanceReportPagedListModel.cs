using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Reports
{
    ///<summary>
    /// 销售业绩报表 - 列表模型
    /// </summary>
    public record PerformanceReportPagedListModel : BasePagedModel
    {
        ///<summary>
        /// 汇总-订单总额
        /// </summary>
        public decimal TotalMoneySum { get; set; }

        ///<summary>
        /// 汇总-订单总金额
        /// </summary>
        public decimal OrderTotalCostSum { get; set; }

        ///<summary>
        /// 汇总-收款金额
        /// </summary>
        public decimal ReceivedAmountSum { get; set; }

        ///<summary>
        /// 汇总-销售提成
        /// </summary>
        public decimal SalesCommissionsSum { get; set; }

        /// <summary>
        /// 货币
        /// </summary>
        public string CurrencyCode { get; set; }
    }
}
