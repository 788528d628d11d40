/*
 * Record describing one product line within an order: identifiers, supplier and its status,
 * contract price and sales quantity, pallet settings, pictures, and select lists for display. The
 * constructor gives every collection an empty list or array, so a new instance has no null
 * collections unless a caller later assigns null.
 */
using System;
using System.Collections.Generic;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Media;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Orders;

public record OrderProductModel : BaseEllevikEntityModel
{
    public OrderProductModel()
    {
        // Only the picture list starts as a mutable List, so pictures can be added to it in place;
        // the other three start as fixed-size empty arrays and are meant to be replaced as a
        // whole.
        ProductPictureList = new List<PictureModel>();
        SupplierList = Array.Empty<SelectListItem>();
        PalletTypeList = Array.Empty<SelectListItem>();
        ProductDisplayFields = Array.Empty<PageDetailModel>();
    }

    public string OrderGid { get; set; }
    public string ProductGid { get; set; }
    public string ProductNo { get; set; }
    public string ProductName { get; set; }
    public string Sku { get; set; }
    public string SupplierGid { get; set; }
    /// <summary>
    /// 供应商状态
    /// </summary>
    public bool SupplierEnable { get; set; }

    public string CurrencyCode { get; set; }

    /// <summary>
    /// 合同价格
    /// </summary>
    public decimal? ContractPrice { get; set; }
    /// <summary>
    /// Nullable like ContractPrice, so an unset quantity stays distinct from zero.
    /// </summary>
    public decimal? SalesQuantity { get; set; }
    /// <summary>
    /// 图片路径
    /// </summary>
    public string PictureUrl { get; set; }

    /// <summary>
    /// 解锁操作：解锁后才允许对数据进行修改
    /// </summary>
    public bool UnlockOperate { get; set; }
    /// <summary>
    /// 是否启用托盘
    /// </summary>
    public bool PalletEnabled { get; set; }
    /// <summary>
    /// 托盘类型
    /// </summary>
    public int PalletTypeId { get; set; }

    public string PalletSize { get; set; }
    /// <summary>
    /// 使用托盘类型数量
    /// </summary>
    public int PalletQuantity { get; set; }
    /// <summary>
    /// 编号
    /// </summary>
    public string PalletNo { get; set; }

    public string PalletDescription { get; set; }
    /// <summary>
    /// 报价数量/托盘
    /// </summary>
    public int WithPalletNumber80 { get; set; }
    /// <summary>
    /// Like WithPalletNumber80, these are plain ints that read as 0 when never set.
    /// </summary>
    public int WithPalletNumber92 { get; set; }
    public int WithPalletNumber100 { get; set; }



    public IList<PictureModel> ProductPictureList { get; set; }

    public IEnumerable<SelectListItem> SupplierList { get; set; }
    public IEnumerable<SelectListItem> PalletTypeList { get; set; }
    public IEnumerable<PageDetailModel> ProductDisplayFields { get; set; }

}
