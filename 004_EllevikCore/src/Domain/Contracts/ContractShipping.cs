namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 合同运输
/// </summary>
public partial class ContractShipping : BaseEntity
{
    /// <summary>
    /// 合同标识
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 运输方式
    /// </summary>
    public string DeliveryType { get; set; }

    /// <summary>
    /// 目的地
    /// </summary>
    public string Destination { get; set; }

    /// <summary>
    /// 起运港
    /// </summary>
    public string PortOfDeparture { get; set; }

    /// <summary>
    /// 目的港
    /// </summary>
    public string PortOfDestination { get; set; }

    /// <summary>
    /// 运费
    /// </summary>
    public decimal FreightMoney { get; set; }

    /// <summary>
    /// 币种标识
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 创建人标识
    /// </summary>
    public int UserinfoId { get; set; }
}
