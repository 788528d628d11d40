using System.ComponentModel;
using Ellevik.Api.Framework.Models;
namespace Ellevik.Api.Models.Reports
{
    /// <summary>
    /// 按客户统计分析（外贸）表分页列表模型
    /// </summary>
    public record CustomerReportPagedListModel : BasePagedModel
    {
        #region 属性

        /// <summary>
        /// 出运合计金额
        /// </summary>
        [DisplayName("出运合计金额")]
        public decimal TotalMoneySum { get; set; }

        /// <summary>
        /// 货款已收合计
        /// </summary>
        [DisplayName("货款已收合计")]
        public decimal ReceivedAmountSum { get; set; }

        /// <summary>
        /// 币种编码
        /// </summary>
        [DisplayName("币种编码")]
        public string? CurrencyCode { get; set; }
        #endregion
    }
}
