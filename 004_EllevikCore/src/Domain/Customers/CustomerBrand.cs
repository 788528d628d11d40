namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户品牌
/// </summary>
public partial class CustomerBrand : BaseEntity
{
    /// <summary>
    /// 客户标识
    /// </summary>
    public int CustomerId { get; set; }

    /// <summary>
    /// 品牌标识
    /// </summary>
    public int BrandId { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
