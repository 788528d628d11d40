using System;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品类别
/// </summary>
public partial class ProductCategory : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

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
    /// 编号标签
    /// </summary>
    public string ProductNoLabel { get; set; }

    /// <summary>
    /// 启用产品名称
    /// </summary>
    public bool ProductNameEnable { get; set; }

    /// <summary>
    /// 单位
    /// </summary>
    public string Sku { get; set; }

    /// <summary>
    /// 重量单位
    /// </summary>
    public string WeightSku { get; set; }

    /// <summary>
    /// 毛重标签
    /// </summary>
    public string WeightLabel { get; set; }

    /// <summary>
    /// 净重标签
    /// </summary>
    public string NetWeightLabel { get; set; }

    /// <summary>
    /// 规格单位
    /// </summary>
    public string ProductSizeSku { get; set; }

    /// <summary>
    /// 编号前缀
    /// </summary>
    public string ProductNoPre { get; set; }

    /// <summary>
    /// 父类别标识
    /// </summary>
    public int ParentProductCategoryId { get; set; }

    /// <summary>
    /// 启用自动编号
    /// </summary>
    public bool AutoProductNoEnabled { get; set; }

    /// <summary>
    /// 启用品牌
    /// </summary>
    public bool BrandEnable { get; set; }

    /// <summary>
    /// 启用供应商
    /// </summary>
    public bool SupplierEnable { get; set; }

    /// <summary>
    /// 启用价格
    /// </summary>
    public bool PriceEnable { get; set; }

    /// <summary>
    /// 启用成本
    /// </summary>
    public bool ProductCostEnable { get; set; }

    /// <summary>
    /// 启用净重
    /// </summary>
    public bool NetWeightEnable { get; set; }

    /// <summary>
    /// 启用毛重
    /// </summary>
    public bool WeightEnable { get; set; }

    /// <summary>
    /// 启用自动计算重量
    /// </summary>
    public bool AutoCalculateWeightEnable { get; set; }

    /// <summary>
    /// 启用库存
    /// </summary>
    public bool StockEnable { get; set; }

    /// <summary>
    /// 启用安全库存
    /// </summary>
    public bool SafeStockEnable { get; set; }

    /// <summary>
    /// 启用预警库存
    /// </summary>
    public bool WarningStockEnable { get; set; }

    /// <summary>
    /// 启用最大库存
    /// </summary>
    public bool MaxStockEnable { get; set; }

    /// <summary>
    /// 站点标识
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 规格类型标识
    /// </summary>
    public int ProductSizeTypeId { get; set; }

    /// <summary>
    /// 规格类型
    /// </summary>
    public ProductSizeType ProductSizeType
    {
        get => (ProductSizeType)ProductSizeTypeId;
        set => ProductSizeTypeId = (int)value;
    }

    /// <summary>
    /// 库存分类标识
    /// </summary>
    public int StockClassificationStatusId { get; set; }

    /// <summary>
    /// 库存分类
    /// </summary>
    public StockClassificationStatus StockClassificationStatus
    {
        get => (StockClassificationStatus)StockClassificationStatusId;
        set => StockClassificationStatusId = (int)value;
    }

    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// 是否删除
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
