using System;

namespace Ellevik.Core.Domain.Contracts;

/// <summary>
/// 合同往来款分配
/// </summary>
public partial class ContractCurrentAccount : BaseEntity
{
    /// <summary>
    /// 合同标识
    /// </summary>
    public int ContractId { get; set; }

    /// <summary>
    /// 往来款标识
    /// </summary>
    public int CurrentAccountId { get; set; }

    /// <summary>
    /// 分配金额
    /// </summary>
    public decimal Money { get; set; }

    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }

    /// <summary>
    /// 是否删除
    /// </summary>
    public bool Deleted { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
