namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户月度记录
/// </summary>
public partial class CustomerMonthlyRecord : BaseEntity
{
    /// <summary>
    /// 站点标识
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 年
    /// </summary>
    public int Year { get; set; }

    /// <summary>
    /// 月
    /// </summary>
    public int Month { get; set; }

    /// <summary>
    /// 期初应收
    /// </summary>
    public decimal BeginingReceivable { get; set; }

    /// <summary>
    /// 发货数量
    /// </summary>
    public decimal ShippedQuantity { get; set; }

    /// <summary>
    /// 发货合同金额
    /// </summary>
    public decimal ShippedContractTotalMoney { get; set; }

    /// <summary>
    /// 发货成本
    /// </summary>
    public decimal ShippedTotalCost { get; set; }

    /// <summary>
    /// 已收金额
    /// </summary>
    public decimal ReceivedAmount { get; set; }

    /// <summary>
    /// 应收运费
    /// </summary>
    public decimal ReceivableFreight { get; set; }

    /// <summary>
    /// 完结差额
    /// </summary>
    public decimal CompleteDifference { get; set; }

    /// <summary>
    /// 期末应收
    /// </summary>
    public decimal EndingReceivable { get; set; }

    /// <summary>
    /// 客户标识
    /// </summary>
    public int CustomerId { get; set; }
}
