namespace Ellevik.Core.Domain.Finance;

/// <summary>
/// 付款方式
/// </summary>
public partial class PaymentMethod : BaseEntity
{
    /// <summary>
    /// 名称
    /// </summary>
    public string PaymentMethodName { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 排序
    /// </summary>
    public int DisplayOrder { get; set; }
}
