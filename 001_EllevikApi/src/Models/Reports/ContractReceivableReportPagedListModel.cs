using System.ComponentModel;
using Ellevik.Api.Framework.Models;
namespace Ellevik.Api.Models.Reports
{
    /// <summary>
    /// 合同应收款明细表分页列表模型
    /// </summary>
    public record ContractReceivableReportPagedListModel : BasePagedModel
    {
        #region 属性

        /// <summary>
        /// 未认领资金汇总
        /// </summary>
        [DisplayName("未认领资金汇总")]
        public decimal UnclaimedAmountSum { get; set; }

        /// <summary>
        /// 未分配资金汇总
        /// </summary>
        [DisplayName("未分配资金汇总")]
        public decimal UnAllotmentAmountSum { get; set; }

        /// <summary>
        /// 货款已收合计
        /// </summary>
        [DisplayName("货款已收合计")]
        public decimal ReceivedAmountSum { get; set; }

        /// <summary>
        /// 出运合计金额
        /// </summary>
        [DisplayName("出运合计金额")]
        public decimal ShippedContractTotalMoneySum { get; set; }

        /// <summary>
        /// 应收账款_费用小计
        /// </summary>
        [DisplayName("应收账款_费用小计")]
        public decimal ReceivableFreightSum { get; set; }

        /// <summary>
        /// 期末应收款小计
        /// </summary>
        [DisplayName("期末应收款小计")]
        public decimal EndingReceivableSum { get; set; }

        /// <summary>
        /// 币种编码
        /// </summary>
        [DisplayName("币种编码")]
        public string? CurrencyCode { get; set; }
        #endregion
    }
}
