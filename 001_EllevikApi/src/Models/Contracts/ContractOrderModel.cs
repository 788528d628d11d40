using System;
using System.Collections.Generic;
using Ellevik.Api.Framework.Models;
namespace Ellevik.Api.Models.Contracts;
/// <summary>
/// 合同列表项
/// </summary>
public record ContractOrderModel
{
    /// <summary>
    /// 订单gid
    /// </summary>
    public string OrderGid { get; set; }

    /// <summary>
    /// 订单编号
    /// </summary>
    public string OrderNo { get; set; }

    /// <summary>
    /// 订单标题
    /// </summary>
    public string OrderTitle { get; set; }

    /// <summary>
    /// 计划完成日期
    /// </summary>
    public string PlannedCompletionDate { get; set; }

    /// <summary>
    /// 订单状态
    /// </summary>
    public string OrderStatusText { get; set; }

    /// <summary>
    /// 订单总重量
    /// </summary>
    public decimal OrderTotalWeight { get; set; }

    /// <summary>
    /// 订单总净重
    /// </summary>
    public decimal OrderTotalNetWeight { get; set; }

    /// <summary>
    /// 销售总数
    /// </summary>
    public decimal TotalSalesQuantity { get; set; }

    /// <summary>
    /// 收款总金额
    /// </summary>
    public decimal OrderTotalMoney { get; set; }

    /// <summary>
    /// 合计成本
    /// </summary>
    public decimal OrderTotalCostMoney { get; set; }

    /// <summary>
    /// 币种
    /// </summary>
    public string CurrencyCode { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public string Sku { get; set; }

    /// <summary>
    /// 重量
    /// </summary>
    public string WeightSku { get; set; }

    /// <summary>
    /// 非图片Number
    /// </summary>
    public int OrderPictureNumber { get; set; }

    /// <summary>
    /// 排序状态
    /// </summary>
    public bool SortEnable { get; set; }

    /// <summary>
    /// 表头数据
    /// </summary>
    public IEnumerable<TableOptionsModel> HeaderData { get; set; } = Array.Empty<TableOptionsModel>();

    /// <summary>
    /// 列表数据
    /// </summary>
    public IList<Dictionary<string, object>> DataSource { get; set; }
}
