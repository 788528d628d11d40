using System;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 合同
/// </summary>
public partial class Contract : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 合同编号
    /// </summary>
    public string ContractNo { get; set; }

    /// <summary>
    /// 合同批次
    /// </summary>
    public string ContractBatch { get; set; }

    /// <summary>
    /// 合同名称
    /// </summary>
    public string ContractName { get; set; }

    /// <summary>
    /// 合同金额
    /// </summary>
    public decimal TotalMoney { get; set; }

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// 已收金额
    /// </summary>
    public decimal ReceivedAmount { get; set; }

    /// <summary>
    /// 业务员标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 客户标识
    /// </summary>
    public int CustomerId { get; set; }

    /// <summary>
    /// 币种标识
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 国家标识
    /// </summary>
    public int CountryId { get; set; }

    /// <summary>
    /// 贸易条款标识
    /// </summary>
    public int TradeTermsId { get; set; }

    /// <summary>
    /// 合同状态标识
    /// </summary>
    public int ContractStatusId { get; set; }

    /// <summary>
    /// 合同状态
    /// </summary>
    public ContractStatus ContractStatus
    {
        get => (ContractStatus)ContractStatusId;
        set => ContractStatusId = (int)value;
    }

    /// <summary>
    /// 站点标识
    /// </summary>
    public int StoreId { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 是否已结算
    /// </summary>
    public bool Clearing { get; set; }

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// 是否删除
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 执行开始时间（UTC）
    /// </summary>
    public DateTime? ExecutionStartDateUtc { get; set; }

    /// <summary>
    /// 合同截止时间（UTC）
    /// </summary>
    public DateTime? EndDateUtc { get; set; }

    /// <summary>
    /// 完结时间（UTC）
    /// </summary>
    public DateTime? CompletionDateUtc { get; set; }

    /// <summary>
    /// 修改时间（UTC）
    /// </summary>
    public DateTime ModifiedUtc { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
