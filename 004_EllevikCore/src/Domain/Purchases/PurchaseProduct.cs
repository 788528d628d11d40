namespace Ellevik.Core.Domain.Purchases;

/// <summary>
/// 采购单商品
/// </summary>
public partial class PurchaseProduct : BaseEntity
{
    /// <summary>
    /// 采购单标识
    /// </summary>
    public int PurchaseId { get; set; }

    /// <summary>
    /// 商品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 订单商品标识
    /// </summary>
    public int OrderProductId { get; set; }

    /// <summary>
    /// 采购数量
    /// </summary>
    public decimal PurchaseQuantity { get; set; }

    /// <summary>
    /// 入库数量
    /// </summary>
    public decimal InStorageQuantity { get; set; }
}
