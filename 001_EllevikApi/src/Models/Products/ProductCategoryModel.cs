using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Products;

/// <summary>
/// Being a record, instances compare by property values, but list and array properties still
/// compare by reference.
/// </summary>
public record ProductCategoryModel : BaseEllevikModel
{

    public ProductCategoryModel()
    {
        // Starts Locales empty so translations can be added or looped over without a null check;
        // the other reference properties stay null until set.
        Locales = [];
    }


    /// <summary>
    /// 产品分类gid
    /// </summary>
    public string Gid { get; set; }

    /// <summary>
    /// 系统名称
    /// </summary>
    public string SystemName { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }


    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }


    /// <summary>
    /// The parent is held as an int id, while SelectParentProductCategory holds the chosen path as
    /// strings; nothing here keeps the two in step.
    /// </summary>
    public int ParentProductCategoryId { get; set; }

    /// <summary>
    /// 启用自动产品编号
    /// </summary>
    public bool AutoProductNoEnabled { get; set; }


    /// <summary>
    /// 产品编号标签
    /// </summary>
    public string ProductNoLabel { get; set; }



    /// <summary>
    /// 展示产品名称
    /// </summary>
    public bool ProductNameEnable { get; set; }



    /// <summary>
    /// 展示产品品牌
    /// </summary>
    public bool BrandEnable { get; set; }




    /// <summary>
    /// 展示供应商
    /// </summary>
    public bool SupplierEnable { get; set; }


    /// <summary>
    /// 展示产品价格
    /// </summary>
    public bool PriceEnable { get; set; }


    /// <summary>
    /// 展示产品成本
    /// </summary>
    public bool ProductCostEnable { get; set; }


    /// <summary>
    /// 展示产品净重
    /// </summary>
    public bool NetWeightEnable { get; set; }


    /// <summary>
    /// 净重标签
    /// </summary>
    public string NetWeightLabel { get; set; }


    /// <summary>
    /// 展示产品重量
    /// </summary>
    public bool WeightEnable { get; set; }



    /// <summary>
    /// 重量标签
    /// </summary>
    public string WeightLabel { get; set; }


    /// <summary>
    /// 自动计算重量
    /// </summary>
    public bool AutoCalculateWeightEnable { get; set; }


    /// <summary>
    /// 展示库存
    /// </summary>
    public bool StockEnable { get; set; }


    /// <summary>
    /// 展示安全库存
    /// </summary>
    public bool SafeStockEnable { get; set; }


    /// <summary>
    /// 展示最低库存预警
    /// </summary>
    public bool WarningStockEnable { get; set; }


    /// <summary>
    /// 展示最高库存
    /// </summary>
    public bool MaxStockEnable { get; set; }



    /// <summary>
    /// 尺寸类型
    /// </summary>
    public int ProductSizeTypeId { get; set; }



    /// <summary>
    /// SKU
    /// </summary>
    public string Sku { get; set; }


    /// <summary>
    /// 重量SKU
    /// </summary>
    public string WeightSku { get; set; }


    /// <summary>
    /// 产品规格SKU
    /// </summary>
    public string ProductSizeSku { get; set; }

    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// 排序
    /// </summary>
    public int DisplayOrder { get; set; }


    /// <summary>
    /// 本地化
    /// </summary>
    public IList<ProductCategoryLocalizedModel> Locales { get; set; }


    /// <summary>
    /// Options for the ProductSizeTypeId dropdown, holding choices to show rather than a setting.
    /// </summary>
    public IEnumerable<SelectListItem> ProductSizeTypeList { get; set; }


    /// <summary>
    /// 选中父级分类
    /// </summary>
    public string[] SelectParentProductCategory { get; set; }


    /// <summary>
    /// 父级分类
    /// </summary>
    public IEnumerable<CascaderListModel> ParentProductCategoryList { get; set; }


}
