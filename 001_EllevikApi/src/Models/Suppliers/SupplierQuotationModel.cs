using System.Collections.Generic;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Suppliers;

/// <summary>
/// 供应商报价单
/// </summary>
public record SupplierQuotationModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 选择的供应商（Value 为供应商GID）
    /// </summary>
    public SelectListItem SelectedSupplier { get; set; }

    /// <summary>
    /// 报价商品分类系统名称
    /// </summary>
    public string SystemName { get; set; }

    /// <summary>
    /// 币种ID
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 价格区间下限
    /// </summary>
    public decimal AreaMinPrice { get; set; }

    /// <summary>
    /// 价格区间上限
    /// </summary>
    public decimal AreaMaxPrice { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 商品分类列表
    /// </summary>
    public IEnumerable<SelectListItem> ProductCategoryList { get; set; }

    /// <summary>
    /// 币种列表
    /// </summary>
    public IEnumerable<SelectListItem> CurrencyList { get; set; }
}
