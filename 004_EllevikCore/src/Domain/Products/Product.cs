using System;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品
/// </summary>
public partial class Product : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 产品名称
    /// </summary>
    public string ProductName { get; set; }

    /// <summary>
    /// 产品编号
    /// </summary>
    public string ProductNo { get; set; }

    /// <summary>
    /// 简介
    /// </summary>
    public string ShortContent { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 价格
    /// </summary>
    public decimal Price { get; set; }

    /// <summary>
    /// 成本
    /// </summary>
    public decimal ProductCost { get; set; }

    /// <summary>
    /// 产品类别标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 品牌标识
    /// </summary>
    public int BrandId { get; set; }

    /// <summary>
    /// 毛重
    /// </summary>
    public decimal Weight { get; set; }

    /// <summary>
    /// 净重
    /// </summary>
    public decimal NetWeight { get; set; }

    /// <summary>
    /// 长
    /// </summary>
    public decimal Length { get; set; }

    /// <summary>
    /// 宽
    /// </summary>
    public decimal Width { get; set; }

    /// <summary>
    /// 高
    /// </summary>
    public decimal Height { get; set; }

    /// <summary>
    /// 库存数量
    /// </summary>
    public decimal Quantity { get; set; }

    /// <summary>
    /// 锁定数量
    /// </summary>
    public decimal LockQuantity { get; set; }

    /// <summary>
    /// 安全库存
    /// </summary>
    public decimal SafeStockQuantity { get; set; }

    /// <summary>
    /// 预警库存
    /// </summary>
    public decimal WarningStockQuantity { get; set; }

    /// <summary>
    /// 最大库存
    /// </summary>
    public decimal MaxStockQuantity { get; set; }

    /// <summary>
    /// 主图标识
    /// </summary>
    public int PictureId { get; set; }

    /// <summary>
    /// 点赞数
    /// </summary>
    public int LikeCount { get; set; }

    /// <summary>
    /// 收藏数
    /// </summary>
    public int FavoriteCount { get; set; }

    /// <summary>
    /// 是否置顶
    /// </summary>
    public bool IsPinned { get; set; }

    /// <summary>
    /// 是否已审核
    /// </summary>
    public bool Audited { get; set; }

    /// <summary>
    /// 是否需更新字段记录
    /// </summary>
    public bool UpdateFieldRecord { get; set; }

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

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// 修改时间
    /// </summary>
    public DateTime ModifiedUtc { get; set; }
}
