using AutoMapper;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.PM;

/// <summary>
/// 生产单详情数据模型
/// </summary>
public record ProductionDetailModel
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public ProductionDetailModel()
    {
        //Production Model
        ProductionProductListHead = new List<TableOptionsModel>();
        // The product list and its header start as empty instances, so code that builds a new
        // detail view can add rows, and serialization can output the lists, without null checks
        // first. The properties stay nullable and settable, so code that reads a model whose lists
        // were later set to null must still check.
        ProductionProductList = new ProductDisplayFieldPagedListModel();

        //GiftProduct
        GiftProductListHead = new List<TableOptionsModel>();
        // The gift list gets its own header list and paged model instead of sharing the product
        // ones. Rows or header columns added for gifts therefore never show up among the regular
        // products, and the reverse.
        GiftProductList = new ProductDisplayFieldPagedListModel();
    }

    /// <summary>
    /// 系统编号GID
    /// </summary>
    public string? Gid { get; set; }

    /// <summary>
    /// 门店Id
    /// </summary>
    public int StoreId { get; set; }

    #region 生产生产订单列表头部字段

    /// <summary>
    /// 归属门店
    /// </summary>
    public string? SystemName { get; set; }

    /// <summary>
    /// 产品品类
    /// </summary>
    public string? ProductCategoryName { get; set; }

    /// <summary>
    /// 合同号
    /// </summary>
    public string? ContractNo { get; set; }

    /// <summary>
    /// 合同批次
    /// </summary>
    public string? ContractBatch { get; set; }

    /// <summary>
    /// 销售员名称
    /// </summary>
    public string? SalesName { get; set; }

    /// <summary>
    /// 订单计划完成日期
    /// </summary>
    public DateTime OrderPlannedCompletionDate { get; set; }

    /// <summary>
    /// 计划完成日期
    /// </summary>
    public DateTime? PlannedCompletionDate { get; set; }

    /// <summary>
    /// 实际完成日期
    /// </summary>
    public DateTime? CompletionDate { get; set; }

    /// <summary>
    /// 生产状态Id
    /// </summary>
    public int ProductionStatusId { get; set; }

    /// <summary>
    /// 生产状态
    /// </summary>
    public string? ProductionStatusText { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// 订单总重量
    /// </summary>
    public decimal OrderTotalWeight { get; set; }

    /// <summary>
    /// 需要提升电池总重量
    /// </summary>
    public decimal UpBatteryTotalWeight { get; set; }

    /// <summary>
    /// 需要提升电池总差额量(用于计算)
    /// UpBatteryTotalWeight-OrderTotalWeight
    /// </summary>
    public decimal OrderTotalNetWeight { get; set; }

    /// <summary>
    /// 备货中
    /// 正常产品数量
    /// </summary>
    public decimal TotalQuantity { get; set; }

    /// <summary>
    /// 备货日期/下单日期
    /// 暂时用创建日期
    /// </summary>
    public DateTime CreatedDate { get; set; }
    #endregion


    #region 生产单产品列表
    /// <summary>
    /// 产品列表头部格式(商品)
    /// </summary>
    public IList<TableOptionsModel>? ProductionProductListHead { get; set; }

    /// <summary>
    /// 商品列表
    /// </summary>
    public ProductDisplayFieldPagedListModel? ProductionProductList { get; set; }

    /// <summary>
    /// 赠品
    /// </summary>
    public IList<TableOptionsModel>? GiftProductListHead { get; set; }

    /// <summary>
    /// 赠品列表
    /// </summary>
    public ProductDisplayFieldPagedListModel? GiftProductList { get; set; }
    #endregion

    /// <summary>
    /// 订单图片
    /// </summary>
    public object? PictureList { get; set; }
}
