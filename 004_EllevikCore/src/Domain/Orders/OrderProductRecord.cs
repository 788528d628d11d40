namespace Ellevik.Core.Domain.Orders;

/// <summary>
/// 订单产品记录
/// </summary>
public partial class OrderProductRecord : BaseEntity
{
    /// <summary>
    /// 订单产品标识
    /// </summary>
    public int OrderProductId { get; set; }

    /// <summary>
    /// 语言标识
    /// </summary>
    public int LanguageId { get; set; }

    /// <summary>
    /// 键
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 值
    /// </summary>
    public string Value { get; set; }
}
