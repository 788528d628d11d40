namespace Ellevik.Core.Domain.Shipments;

/// <summary>
/// 交货方式
/// </summary>
public partial class DeliveryType : BaseEntity
{
    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 整柜
    /// </summary>
    public const int FullContainerLoad = 1;

    /// <summary>
    /// 拼箱
    /// </summary>
    public const int PartialContainerLoad = 3;
}
