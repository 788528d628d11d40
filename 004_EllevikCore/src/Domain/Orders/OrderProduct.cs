namespace Ellevik.Core.Domain.Orders;

/// <summary>
/// 订单产品
/// </summary>
public partial class OrderProduct : BaseEntity
{
    /// <summary>
    /// 合同标识
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 订单标识
    /// </summary>
    public int OrderId { get; set; }

    /// <summary>
    /// 产品分类标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 产品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 产品名称
    /// </summary>
    public string ProductName { get; set; }

    /// <summary>
    /// 产品编号
    /// </summary>
    public string ProductNo { get; set; }

    /// <summary>
    /// 品牌标识
    /// </summary>
    public int BrandId { get; set; }

    /// <summary>
    /// 品牌名称
    /// </summary>
    public string BrandName { get; set; }

    /// <summary>
    /// 供应商标识
    /// </summary>
    public int SupplierId { get; set; }

    /// <summary>
    /// 净重
    /// </summary>
    public decimal NetWeight { get; set; }

    /// <summary>
    /// 毛重
    /// </summary>
    public decimal Weight { get; set; }

    /// <summary>
    /// 长
    /// </summary>
    public decimal Length { get; set; }

    /// <summary>
    /// 宽
    /// </summary>
    public decimal Width { get; set; }

    /// <summary>
    /// 高
    /// </summary>
    public decimal Height { get; set; }

    /// <summary>
    /// 销售数量
    /// </summary>
    public decimal SalesQuantity { get; set; }

    /// <summary>
    /// 已发货数量
    /// </summary>
    public decimal ShippedQuantity { get; set; }

    /// <summary>
    /// 合同单价
    /// </summary>
    public decimal ContractPrice { get; set; }

    /// <summary>
    /// 折扣单价
    /// </summary>
    public decimal DiscountPrice { get; set; }

    /// <summary>
    /// 产品成本
    /// </summary>
    public decimal ProductCost { get; set; }

    /// <summary>
    /// 人民币成本金额
    /// </summary>
    public decimal RMBProductCost { get; set; }

    /// <summary>
    /// 托盘类型标识
    /// </summary>
    public int PalletTypeId { get; set; }

    /// <summary>
    /// 托盘类型
    /// </summary>
    public string PalletType { get; set; }

    /// <summary>
    /// 托盘尺寸
    /// </summary>
    public string PalletSize { get; set; }

    /// <summary>
    /// 托盘数量
    /// </summary>
    public int PalletQuantity { get; set; }

    /// <summary>
    /// 托盘编号
    /// </summary>
    public string PalletNo { get; set; }

    /// <summary>
    /// 托盘说明
    /// </summary>
    public string PalletDescription { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
