namespace Ellevik.Core.Domain.PM;

/// <summary>
/// 生产类型
/// </summary>
public partial class ProductionType : BaseEntity
{
    /// <summary>
    /// 生产类型名称
    /// </summary>
    public string ProductionTypeName { get; set; }

    /// <summary>
    /// 产品分类标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 订单分类标识
    /// </summary>
    public int OrderCategoryId { get; set; }

    /// <summary>
    /// 分类BOM标识
    /// </summary>
    public int CategoryBomId { get; set; }

    /// <summary>
    /// 是否自产
    /// </summary>
    public bool SelfProduction { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
