namespace Ellevik.Core.Domain.Discounts;

/// <summary>
/// 折扣
/// </summary>
public partial class Discount : BaseEntity
{
    /// <summary>
    /// 折扣名称
    /// </summary>
    public string DiscountName { get; set; }

    /// <summary>
    /// 货币标识
    /// </summary>
    public int CurrencyId { get; set; }
}
