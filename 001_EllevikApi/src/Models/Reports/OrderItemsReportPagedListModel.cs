using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Reports
{
    ///<summary>
    /// 订单商品明细表 - 列表模型
    /// </summary>
    public record OrderItemsReportPagedListModel : BasePagedModel
    {
        ///<summary>
        /// 汇总-销售数量
        /// </summary>
        public decimal SalesQuantitySum { get; set; }

        ///<summary>
        /// 汇总-箱总净重
        /// </summary>
        public decimal NetWeightTotalSum { get; set; }

        ///<summary>
        /// 汇总-总成本
        /// </summary>
        public decimal ProductCostTotalSum { get; set; }

        ///<summary>
        /// 汇总-合同总价
        /// </summary>
        public decimal ContractPriceTotalSum { get; set; }

        /// <summary>
        /// 货币
        /// </summary>
        public string CurrencyCode { get; set; }
    }
}
