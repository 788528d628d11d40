namespace Ellevik.Api.Models.Common
{
    /// <summary>
    /// 操作失败返回模型
    /// </summary>
    public record OperationExcHandlerModel
    {
        /// <summary>
        /// 操作码类型
        ///  0 批量操作提示，表示数据的锁定，需要解锁；
        ///  1 契约编号或批次号，表示数据的锁定，需要解锁；
        ///  2 单个订单号，表示数据的锁定，需要解锁；
        ///  3 物流单号，表示数据的锁定，需要解锁；
        ///</summary>
        public int OperateType { get; set; }

        /// <summary>
        /// 合同号或者批次号
        /// </summary>
        public string? ContractNoOrBatch { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public string? OrderNo { get; set; }

        /// <summary>
        /// 物流单号
        /// </summary>
        public string? LogisticsNo { get; set; }
    }
}
