using Ellevik.Api.Framework.Models;
using System.Collections.Generic;
using Ellevik.Api.Models.Products;

namespace Ellevik.Api.Models.Orders;

/// <summary>
/// Dates, times, weights and the SKU count are held as preformatted strings, so any formatting
/// happens before this model is filled. Record equality compares the list members by reference, not
/// by contents.
/// </summary>
public record OrderDetailModel
{

    /// <summary>
    /// Gid
    /// </summary>
    public string? Gid { get; set; }

    /// <summary>
    /// 合同gid
    /// </summary>
    public string? ContractGid { get; set; }

    /// <summary>
    /// 订单号
    /// </summary>
    public string? OrderNo { get; set; }

    /// <summary>
    /// 合同编号
    /// </summary>
    public string? ContractNo { get; set; }

    /// <summary>
    /// 合同批次时间
    /// </summary>
    public string? ContractBatch { get; set; }

    /// <summary>
    /// 客户名称
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// 客户联系人
    /// </summary>
    public string? Realname { get; set; }

    /// <summary>
    /// 计划完成时间
    /// </summary>
    public string? PlannedCompletionDate { get; set; }

    /// <summary>
    /// 订单发起日期
    /// </summary>
    public string? LaunchDate { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// 订单状态ID
    /// </summary>
    public int OrderStatusId { get; set; }

    /// <summary>
    /// 订单状态
    /// </summary>
    public string? OrderStatus { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public string? CreatedTime { get; set; }

    /// <summary>
    /// 是否允许编辑
    /// </summary>
    public bool UnlockOperate { get; set; }

    /// <summary>
    /// 订单总重量
    /// </summary>
    public string? OrderTotalWeight { get; set; }

    /// <summary>
    /// 订单总净重
    /// </summary>
    public string? OrderTotalNetWeight { get; set; }

    /// <summary>
    ///  销售数量SKU
    /// </summary>
    public string? TotalSalesQuantity { get; set; }

    /// <summary>
    /// 是否查看合同
    /// </summary>
    public bool ViewerContract { get; set; }

    /// <summary>
    /// Like the other flags, this is false unless something sets it.
    /// </summary>
    public bool ViewOverView { get; set; }

    ///<summary>
    /// 展示仓库返还
    ///</summary>
    public bool DisplayWarehouseReturned { get; set; }

    /// <summary>
    /// 订单产品列表头
    /// </summary>
    public IList<TableOptionsModel> OrderProductListHead { get; set; }

    /// <summary>
    /// 订单产品列表
    /// </summary>
    public ProductDisplayFieldPagedListModel OrderProductList { get; set; }

    /// <summary>
    /// 订单图片列表
    /// </summary>
    public object OrderPictureList { get; set; }

    /// <summary>
    /// Both product members start non-null so callers can add rows without a null check.
    /// OrderPictureList stays null until something assigns it.
    /// </summary>
    public OrderDetailModel()
    {
        OrderProductListHead = new List<TableOptionsModel>();
        OrderProductList = new ProductDisplayFieldPagedListModel();
    }
}
