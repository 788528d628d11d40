namespace Ellevik.Core.Domain.Finance;

/// <summary>
/// 收支类型（1x 支出，2x 收入）
/// </summary>
public enum IncomeExpenditureType
{
    /// <summary>
    /// 采购付款
    /// </summary>
    PurchasePayment = 11,

    /// <summary>
    /// 费用支出
    /// </summary>
    Expenditure = 12,

    /// <summary>
    /// 订单收款
    /// </summary>
    OrderPayment = 21
}
