namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品显示字段
/// </summary>
public partial class ProductDisplayField : BaseEntity
{
    /// <summary>
    /// 字段键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 宽度
    /// </summary>
    public string Width { get; set; }

    /// <summary>
    /// 产品类别标识
    /// </summary>
    public int ProductCategoryId { get; set; }

    /// <summary>
    /// 显示字段类型标识
    /// </summary>
    public int ProductDisplayFieldTypeId { get; set; }

    /// <summary>
    /// 类别物料标识
    /// </summary>
    public int ProductCategoryBomId { get; set; }

    /// <summary>
    /// 类别属性标识
    /// </summary>
    public int ProductAttributeId { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
