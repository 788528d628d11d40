namespace Ellevik.Core.Domain.Orders;

/// <summary>
/// 订单产品物料
/// </summary>
public partial class OrderProductBom : BaseEntity
{
    /// <summary>
    /// 订单产品标识
    /// </summary>
    public int OrderProductId { get; set; }

    /// <summary>
    /// 父产品标识
    /// </summary>
    public int ParentProductId { get; set; }

    /// <summary>
    /// 产品分类物料标识
    /// </summary>
    public int ProductCategoryBomId { get; set; }

    /// <summary>
    /// 产品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 产品编号
    /// </summary>
    public string ProductNo { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal Number { get; set; }
}
