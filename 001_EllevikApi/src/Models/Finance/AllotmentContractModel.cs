using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Finance;

/// <summary>
/// 合同
/// </summary> 
public record AllotmentContractModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 合同编号
    /// </summary>
    public string ContractNo { get; set; }

    /// <summary>
    /// 合同名称
    /// </summary>
    public string ContractName { get; set; }

    /// <summary>
    /// 合同批次
    /// </summary>
    public string ContractBatch { get; set; }

    /// <summary>
    /// 合同运费
    /// </summary>
    public decimal FreightPremium { get; set; }

    /// <summary>
    /// 收款
    /// </summary>
    public decimal ReceivedAmount { get; set; }

    /// <summary>
    /// 币种
    /// </summary>
    public string CurrencyCode { get; set; }

    /// <summary>
    /// 合同余额
    /// </summary>
    public decimal Balance { get; set; }

    /// <summary>
    /// 拨款的款项
    /// </summary>
    public decimal? AllotmentMoney { get; set; }

    /// <summary>
    /// 已有拨款记录锁定手工拨款能力
    /// </summary>
    public bool LockAllotmentOperate { get; set; }

    /// <summary>
    /// 合同金额充足且未关联拨款
    /// </summary>
    public bool UnlockOperate { get; set; }

    /// <summary>
    /// 合同已经完成
    /// </summary>
    public bool ContractCompleted { get; set; }

    /// <summary>
    /// 合同状态文本
    /// </summary>
    public string ContractStatusText { get; set; }
}
