using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品类别物料
/// </summary>
public partial class ProductCategoryBom : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 产品类别标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 父类别标识
    /// </summary>
    public int ParentProductCategoryId { get; set; }

    /// <summary>
    /// 是否基础配置
    /// </summary>
    public bool BasicConfig { get; set; }

    /// <summary>
    /// 是否必选
    /// </summary>
    public bool MustSelect { get; set; }

    /// <summary>
    /// 是否自动创建
    /// </summary>
    public bool AutoCreate { get; set; }

    /// <summary>
    /// 启用固定数量
    /// </summary>
    public bool FiexdQuantityEnable { get; set; }

    /// <summary>
    /// 固定数量
    /// </summary>
    public int FiexdQuantity { get; set; }

    /// <summary>
    /// 切换类别物料标识
    /// </summary>
    public int SwitchdCategoryBomId { get; set; }

    /// <summary>
    /// 默认值
    /// </summary>
    public string DefaultValue { get; set; }

    /// <summary>
    /// 是否删除
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }

    /// <summary>
    /// 单位净重物料（类别物料标识）
    /// </summary>
    public const int UnitNetWeight = 1;
}
