using System.ComponentModel;
using Ellevik.Api.Framework.Models;
namespace Ellevik.Api.Models.Reports
{
    /// <summary>
    /// 国家报表分页列表模型
    /// </summary>
    public record CountryReportPagedListModel : BasePagedModel
    {
        #region 属性

        /// <summary>
        /// 出运合计数量
        /// </summary>
        [DisplayName("出运合计数量")]
        public decimal TotalShippedQuantity { get; set; }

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
