namespace Ellevik.Api.Models.PM
{
    /// <summary>
    /// 开产订单 API 模型 
    /// </summary>
    public record OrderProducingModel
    {
        /// <summary>
        /// 订单 Gid
        /// </summary>
        public string Gid { get; set; }

        /// <summary>
        /// 投料主表 Id
        /// </summary>
        public int ManufactureId { get; set; }

        /// <summary>
        /// 订单锁量 JSON 字符串
        /// </summary>
        public string LockQuantityString { get; set; }

        /// <summary>
        /// 订单生产线 JSON 字符串
        /// </summary>
        public string ProductionLineString { get; set; }
    }
}
