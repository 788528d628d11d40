namespace Ellevik.Core.Domain.Finance;

/// <summary>
/// 收付款进度
/// </summary>
public partial class ProgressPayment : BaseEntity
{
    /// <summary>
    /// 名称
    /// </summary>
    public string ProgressPaymentName { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 排序
    /// </summary>
    public int DisplayOrder { get; set; }
}
