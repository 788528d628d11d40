using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Media;

namespace Ellevik.Api.Models.Products;

/// <summary>
///     产品详情Model
/// </summary>
public record ProductDetailModel
{
    #region Ctor

    /// <summary>
    /// Only the three lists are created here; CategoryParas and every string property stay null
    /// until assigned.
    /// </summary>
    public ProductDetailModel()
    {
        // Starting empty lets callers add pictures directly, and a product with none carries an
        // empty list rather than null.
        ProductPictureList = new List<PictureModel>();
        // Bill of materials and specifications share PageDetailModel; each starts empty so items
        // can be appended without a null check.
        ProductBoms = new List<PageDetailModel>();
        // Although created empty, ProductAttributes is declared nullable, so a later assignment
        // may set it to null and readers must allow for that.
        ProductAttributes = new List<PageDetailModel>();
    }

    #endregion

    #region Properties

    /// <summary>
    ///     商品ID
    /// </summary>
    public string ProductGuid { get; set; }

    /// <summary>
    ///     所属目录ID
    /// </summary>
    public int CategoryId { get; set; }

    /// <summary>
    ///     SKU
    /// </summary>
    public string SystemName { get; set; }

    /// <summary>
    ///     所属目录名称
    /// </summary>
    public string CategoryName { get; set; }

    /// <summary>
    ///     PN
    /// </summary>
    public string ProductNo { get; set; }

    /// <summary>
    ///     产品名称
    /// </summary>
    public string ProductName { get; set; }

    /// <summary>
    ///     品牌名称
    /// </summary>
    public string BrandName { get; set; }

    /// <summary>
    ///     描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///     库存数量
    /// </summary>
    public string Quantity { get; set; }

    /// <summary>
    ///     安全存量
    /// </summary>
    public string SafeStockQuantity { get; set; }

    /// <summary>
    ///     库存预警数量
    /// </summary>
    public string WarningStockQuantity { get; set; }

    /// <summary>
    ///     最大库存数量
    /// </summary>
    public string MaxStockQuantity { get; set; }

    /// <summary>
    ///     产品销售价格
    /// </summary>
    public string Price { get; set; }

    /// <summary>
    ///     产品成本
    /// </summary>
    public string ProductCost { get; set; }

    /// <summary>
    ///     毛重
    /// </summary>
    public string Weight { get; set; }

    /// <summary>
    ///     净重
    /// </summary>
    public string NetWeight { get; set; }

    /// <summary>
    ///     尺寸
    /// </summary>
    public string ProductSize { get; set; }

    /// <summary>
    ///     发布状态
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    ///     审核状态
    /// </summary>
    public bool Audited { get; set; }

    /// <summary>
    ///     产品排序
    /// </summary>
    public int DisplayOrder { get; set; }

    /// <summary>
    ///     创建时间
    /// </summary>
    public string CreatedTime { get; set; }

    /// <summary>
    ///     更新时间
    /// </summary>
    public string UpdatedTime { get; set; }

    /// <summary>
    ///     编辑权限
    /// </summary>
    public bool EditAccess { get; set; }

    /// <summary>
    ///     供应商
    /// </summary>
    public string ProductSuppliers { get; set; }

    /// <summary>
    ///     自定义参数
    /// </summary>
    public ProductCategoryParaModel CategoryParas { get; set; }

    /// <summary>
    ///     产品图片
    /// </summary>
    public IList<PictureModel> ProductPictureList { get; set; }

    /// <summary>
    ///     产品物料清单
    /// </summary>
    public IList<PageDetailModel> ProductBoms { get; set; }

    /// <summary>
    ///     产品规格
    /// </summary>
    public IList<PageDetailModel>? ProductAttributes { get; set; }

    #endregion
}
