/*
 * Holds one customer's product for the API: its identifiers, category, brand, battery product,
 * supplier, publish and unlock flags, and pre-rendered attribute and specification HTML, next to
 * the structured collections of pictures, specifications, BOM lines and attributes. The
 * constructor starts all four collections empty, so a newly built instance never has null
 * collections.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Media;
using Ellevik.Core.Domain.Products;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Customers;

public record CustomerProductModel : BaseEllevikEntityModel
{
    /// <summary>
    /// The setters are public, so a caller can still assign null or swap in another collection
    /// after construction.
    /// </summary>
    public CustomerProductModel()
    {
        ProductPictureList = new List<PictureModel>();
        ProductAttributes = new Dictionary<string, string>();
        ProductSpecifications = new Dictionary<string, string>();
        ProductBomList = new List<CustomerProductBomModel>();
    }

    public string? CustomerProductGuid { get; set; }

    public string? ProductGuid { get; set; }

    public string? CustomerGid { get; set; }

    public string? CustomerName { get; set; }

    public int ProductCategoryId { get; set; }

    public int ProductCategoryBomId { get; set; }

    public bool AutoProductNoEnabled { get; set; }
    public string? ProductCategoryBreadCrumb { get; set; }
    
    public bool BrandEnable { get; set; }
    public int BrandId { get; set; }

    public string? BrandName { get; set; }
    
    public string? ProductNo { get; set; }

    public string? ProductName { get; set; }

    /// <summary>
    /// BatteryProductId is a plain int, so it reads 0 when unset, while SupplierId is nullable and
    /// reads null.
    /// </summary>
    public int BatteryProductId { get; set; }
    public string? BatteryProductNo { get; set; }
    public string? BatteryProductName { get; set; }

    public int? SupplierId { get; set; }

    public string? Sku { get; set; }

    public bool Published { get; set; }

    public string? ProductAttributeHtml { get; set; }

    public string? ProductSpecificationHtml { get; set; }

    /// <summary>
    ///     主图
    /// </summary>
    public string? PictureUrl { get; set; }

    /// <summary>
    ///     是否解锁修改权限
    /// </summary>
    public bool UnlockOperate { get; set; }

    public string? MasterProductGuid { get; set; }

    /// <summary>
    /// The supplier is held both as a dropdown item here and as SupplierId, and nothing in this
    /// type keeps the two in step.
    /// </summary>
    public SelectListItem? SelectedSupplier { get; set; }
    public ProductSettings? ProductSettings { get; set; }

    public IList<PictureModel> ProductPictureList { get; set; }
    public Dictionary<string, string> ProductSpecifications { get; set; }
    public IList<CustomerProductBomModel> ProductBomList { get; set; }
    public Dictionary<string, string> ProductAttributes { get; set; }


}
