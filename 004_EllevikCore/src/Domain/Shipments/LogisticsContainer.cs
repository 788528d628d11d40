using System;

namespace Ellevik.Core.Domain.Shipments;

/// <summary>
/// 装柜
/// </summary>
public partial class LogisticsContainer : BaseEntity
{
    /// <summary>
    /// 物流
    /// </summary>
    public int LogisticsId { get; set; }

    /// <summary>
    /// 合同
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 柜号
    /// </summary>
    public string ContainerNo { get; set; }

    /// <summary>
    /// 封号
    /// </summary>
    public string SealNo { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
