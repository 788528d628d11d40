using System.ComponentModel;
using Ellevik.Api.Framework.Models;
namespace Ellevik.Api.Models.Reports
{
    /// <summary>
    /// 按客户统计应收账款表分页列表模型
    /// </summary>
    public record CustomerReceivableReportPagedListModel : BasePagedModel
    {
        #region 属性

        /// <summary>
        /// 期初应收汇总
        /// </summary>
        [DisplayName("期初应收汇总")]
        public decimal BeginingReceivableSum { get; set; }

        /// <summary>
        /// 期末应收汇总
        /// </summary>
        [DisplayName("期末应收汇总")]
        public decimal EndingReceivableSum { get; set; }

        /// <summary>
        /// 币种编码
        /// </summary>
        [DisplayName("币种编码")]
        public string? CurrencyCode { get; set; }
        #endregion
    }
}
