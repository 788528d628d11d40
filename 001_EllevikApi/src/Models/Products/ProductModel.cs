/*
 * Carries one product's data for the API: its identity and category, descriptions, price and cost,
 * weight and dimensions, and publishing state. It also holds the brand, supplier and category
 * choices for selection controls, uploaded pictures, bill-of-materials rows, attribute definitions
 * and their values, localized entries and product settings. Because it is a record, two instances
 * with equal property values compare as equal.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Attributes;
using Ellevik.Api.Models.Media;
using Ellevik.Core.Domain.Products;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Products;

/// <summary>
/// Represents a product model
/// </summary>
public record ProductModel : BaseEllevikModel
{
    #region Ctor

    /// <summary>
    /// Only Pictures starts as an empty list, so pictures can be added to it at once. Boms,
    /// Locales, Attributes and AttributeValues start as null, so any code that reads them must
    /// check for null or assign them first.
    /// </summary>
    public ProductModel()
    {
        this.Boms = null;
        this.Locales = null;
        Attributes = null;
        AttributeValues = null;
        Pictures = new List<UploadPictureModel>();
    }

    #endregion

    #region Properties

    public string Gid { get; set; }

    public string ProductCategoryGid { get; set; }

    public string ProductCategoryName { get; set; }

    public string ProductNo { get; set; }

    public string ProductName { get; set; }

    /// <summary>
    /// 品牌
    /// </summary>
    public int? BrandId { get; set; }

    /// <summary>
    /// 短描述
    /// </summary>
    public string ShortContent { get; set; }

    /// <summary>
    /// 长描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 售价
    /// </summary>
    public decimal? Price { get; set; }

    /// <summary>
    /// 成本
    /// </summary>
    public decimal? ProductCost { get; set; }

    /// <summary>
    /// 重量
    /// </summary>
    public decimal? Weight { get; set; }

    /// <summary>
    /// 净重
    /// </summary>
    public decimal? NetWeight { get; set; }

    /// <summary>
    /// 长度
    /// </summary>
    public decimal? Length { get; set; }

    /// <summary>
    /// 宽度
    /// </summary>
    public decimal? Width { get; set; }

    /// <summary>
    /// 高度
    /// </summary>
    public decimal? Height { get; set; }

    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }

    public int DisplayOrder { get; set; }

    /// <summary>
    /// SelectListItem holds a display Text, a Value and a Selected flag.
    /// </summary>
    public SelectListItem SelectedBrand { get; set; }

    /// <summary>
    /// An enumerable, so it can carry several suppliers.
    /// </summary>
    public IEnumerable<SelectListItem> SelectedSuppliers { get; set; }

    public IList<UploadPictureModel> Pictures { get; set; }

    /// <summary>
    /// 客户ID
    /// </summary>
    public string CustomerGid { get; set; }

    /// <summary>
    /// 订单ID
    /// </summary>
    public string OrderGid { get; set; }

    public IList<BomFormModel> Boms { get; set; }

    public IList<AttributeModel> Attributes { get; set; }

    /// <summary>
    /// Keys are unique, so a second value for the same key replaces the first.
    /// </summary>
    public Dictionary<string, string> AttributeValues { get; set; }

    public IList<ProductLocalizedModel> Locales { get; set; }

    public string[] SelectProductCategory { get; set; }

    public IEnumerable<CascaderListModel> ProductCategoryList { get; set; }
    public ProductCategoryParaModel CategoryParas { get; set; }

    /// <summary>
    /// 系统设置
    /// </summary>
    public ProductSettings ProductSettings { get; set; }
    #endregion
}
