namespace Ellevik.Core.Domain.PM;

/// <summary>
/// 生产任务商品
/// </summary>
public partial class ProductionProduct : BaseEntity
{
    /// <summary>
    /// 生产任务标识
    /// </summary>
    public int ProductionId { get; set; }

    /// <summary>
    /// 商品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 订单商品标识
    /// </summary>
    public int OrderProductId { get; set; }

    /// <summary>
    /// 销售数量
    /// </summary>
    public decimal SalesQuantity { get; set; }

    /// <summary>
    /// 计划（申购）数量
    /// </summary>
    public decimal PlanQuantity { get; set; }

    /// <summary>
    /// 锁定数量
    /// </summary>
    public decimal LockQuantity { get; set; }

    /// <summary>
    /// 入库数量
    /// </summary>
    public decimal InStockQuantity { get; set; }
}
