namespace Ellevik.Core.Domain.Orders;

/// <summary>
/// 订单属性值
/// </summary>
public partial class OrderAttributeValue : BaseEntity
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 属性标识
    /// </summary>
    public int AttributeId { get; set; }
}
