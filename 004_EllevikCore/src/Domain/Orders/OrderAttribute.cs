namespace Ellevik.Core.Domain.Orders;

/// <summary>
/// 订单属性
/// </summary>
public partial class OrderAttribute : BaseEntity
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 属性键
    /// </summary>
    public string Key { get; set; }
}
