namespace Ellevik.Core.Domain.Products;

/// <summary>
/// 产品物料清单
/// </summary>
public partial class ProductBom : BaseEntity
{
    /// <summary>
    /// 物料键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal Number { get; set; }

    /// <summary>
    /// 产品标识
    /// </summary>
    public int ProductId { get; set; }

    /// <summary>
    /// 类别物料标识
    /// </summary>
    public int ProductCategoryBomId { get; set; }

    /// <summary>
    /// 父产品标识
    /// </summary>
    public int ParentProductId { get; set; }
}
