namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 生产厂家
/// </summary>
public partial class Manufacture : BaseEntity
{
    /// <summary>
    /// 厂家名称
    /// </summary>
    public string ManufactureName { get; set; }

    /// <summary>
    /// 产品类别标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 父厂家标识
    /// </summary>
    public int ParentManufactureId { get; set; }

    /// <summary>
    /// 是否删除
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
