namespace Ellevik.Core.Domain.Orders;

/// <summary>
/// 订单产品属性值
/// </summary>
public partial class OrderProductAttributeValue : BaseEntity
{
    /// <summary>
    /// 订单产品标识
    /// </summary>
    public int OrderProductId { get; set; }

    /// <summary>
    /// 产品属性标识
    /// </summary>
    public int ProductAttributeId { get; set; }

    /// <summary>
    /// 属性值
    /// </summary>
    public string AttributeValue { get; set; }
}
