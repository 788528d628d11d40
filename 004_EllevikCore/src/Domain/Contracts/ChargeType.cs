namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 费用类型
/// </summary>
public partial class ChargeType : BaseEntity
{
    /// <summary>
    /// 费用类型名称
    /// </summary>
    public string ChargeTypeName { get; set; }

    /// <summary>
    /// 是否收入
    /// </summary>
    public bool IsIncome { get; set; }

    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
