using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 合同设置
/// </summary>
public partial class ContractSettings : ISettings
{
    /// <summary>
    /// 启用自动合同编号
    /// </summary>
    public bool AutoContractNoEnabled { get; set; }

    /// <summary>
    /// 启用连续合同编号
    /// </summary>
    public bool SerialContractNumber { get; set; }

    /// <summary>
    /// 启用合同名称
    /// </summary>
    public bool ContractNameEnabled { get; set; }

    /// <summary>
    /// 启用订单编号前缀
    /// </summary>
    public bool OrderNoPreEnabled { get; set; }

    /// <summary>
    /// 启用自动计算合同金额
    /// </summary>
    public bool AutoTotalMoneyEnabled { get; set; }

    /// <summary>
    /// 启用开始日期
    /// </summary>
    public bool StartDateEnabled { get; set; }

    /// <summary>
    /// 启用完成日期
    /// </summary>
    public bool CompletionDateEnabled { get; set; }
}
