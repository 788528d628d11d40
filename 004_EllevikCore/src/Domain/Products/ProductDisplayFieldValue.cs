namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品显示字段值
/// </summary>
public partial class ProductDisplayFieldValue : BaseEntity
{
    /// <summary>
    /// 值
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// 产品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 来源产品标识
    /// </summary>
    public int SourceProductId { get; set; }

    /// <summary>
    /// 类别物料标识
    /// </summary>
    public int ProductCategoryBomId { get; set; }

    /// <summary>
    /// 类别属性标识
    /// </summary>
    public int ProductAttributeId { get; set; }
}
