using System;

namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 合同日志
/// </summary>
public partial class ContractLog : BaseEntity
{
    /// <summary>
    /// 合同标识
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 操作人标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 日志类型标识
    /// </summary>
    public int ContractLogTypeId { get; set; }

    /// <summary>
    /// 日志类型
    /// </summary>
    public ContractLogType ContractLogType
    {
        get => (ContractLogType)ContractLogTypeId;
        set => ContractLogTypeId = (int)value;
    }

    /// <summary>
    /// 日志内容
    /// </summary>
    public string FullMessage { get; set; }

    /// <summary>
    /// IP地址
    /// </summary>
    public string IpAddress { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
