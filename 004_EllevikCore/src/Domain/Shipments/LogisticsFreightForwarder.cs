namespace Ellevik.Core.Domain.Shipments;

/// <summary>
/// 物流货代费用
/// </summary>
public partial class LogisticsFreightForwarder : BaseEntity
{
    /// <summary>
    /// 物流
    /// </summary>
    public int LogisticsId { get; set; }

    /// <summary>
    /// 货代公司
    /// </summary>
    public int FreightForwarderId { get; set; }

    /// <summary>
    /// 币种
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// 内陆费币种
    /// </summary>
    public int CurrencyIdOfInland { get; set; }

    /// <summary>
    /// 内陆费汇率
    /// </summary>
    public decimal RateOfInland { get; set; }

    /// <summary>
    /// 海运费
    /// </summary>
    public decimal Freight { get; set; }

    /// <summary>
    /// 保费
    /// </summary>
    public decimal Premium { get; set; }

    /// <summary>
    /// 内陆费
    /// </summary>
    public decimal Inland { get; set; }

    /// <summary>
    /// 电放费
    /// </summary>
    public decimal TelexRelease { get; set; }

    /// <summary>
    /// 其他费用
    /// </summary>
    public decimal Other { get; set; }
}
