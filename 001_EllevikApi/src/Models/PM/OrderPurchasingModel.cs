namespace Ellevik.Api.Models.PM
{
    /// <summary>
    /// 开购订单 API 模型 
    /// </summary>
    public record OrderPurchasingModel
    {
        /// <summary>
        /// 订单 Gid
        /// </summary>
        public string Gid { get; set; }

        /// <summary>
        /// 订单开购日期
        /// </summary>
        public string PlannedCompletionDate { get; set; }

        /// <summary>
        /// 订单采购产品
        /// </summary>
        public string JsonData { get; set; }
    }
}
