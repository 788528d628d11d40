using System.ComponentModel;

namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品显示字段类型（页面）
/// </summary>
public enum ProductDisplayFieldType
{
    /// <summary>
    /// 询价
    /// </summary>
    [Description("询价")]
    Inquiry = 1,

    /// <summary>
    /// 订单
    /// </summary>
    [Description("订单")]
    Order = 2,

    /// <summary>
    /// 物料明细
    /// </summary>
    [Description("物料明细")]
    BomDetail = 3,

    /// <summary>
    /// 订单项物料
    /// </summary>
    [Description("订单项物料")]
    OrderItemBom = 4,

    /// <summary>
    /// 客户产品
    /// </summary>
    [Description("客户产品")]
    CustomerProduct = 5,

    /// <summary>
    /// 订单配用退库
    /// </summary>
    [Description("订单配用退库")]
    OrderWarehouseReturned = 6,

    /// <summary>
    /// 报价风采模块
    /// </summary>
    [Description("报价风采模块")]
    报价风采模块 = 7,

    /// <summary>
    /// 供应商议价产品
    /// </summary>
    [Description("供应商议价产品")]
    ProductForSupplierNegotiated = 8,

    /// <summary>
    /// 生产产品
    /// </summary>
    [Description("生产产品")]
    ProductionProduct = 9,

    /// <summary>
    /// 采购产品
    /// </summary>
    [Description("采购产品")]
    PurchaseProduct = 10,

    /// <summary>
    /// 采购单列表
    /// </summary>
    [Description("采购单列表")]
    PurchaseList = 11,

    /// <summary>
    /// 产品列表
    /// </summary>
    [Description("产品列表")]
    ProductList = 12,

    /// <summary>
    /// 订单详情
    /// </summary>
    [Description("订单详情")]
    OrderDetail = 13,

    /// <summary>
    /// 订单产品页
    /// </summary>
    [Description("订单产品页")]
    OrderProductPage = 14,

    /// <summary>
    /// 审单列表
    /// </summary>
    [Description("审单列表")]
    RevieworderList = 15,

    /// <summary>
    /// 到货入库单
    /// </summary>
    [Description("到货入库单")]
    WarehousearrivalOrder = 16,

    /// <summary>
    /// 到货入库单查看
    /// </summary>
    [Description("到货入库单查看")]
    WarehousearrivalOrderView = 17
}
