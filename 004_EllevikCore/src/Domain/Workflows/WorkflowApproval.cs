using System;

namespace Ellevik.Core.Domain.Workflows;

/// <summary>
/// 审批申请
/// </summary>
public partial class WorkflowApproval : BaseEntity
{
    /// <summary>
    /// 全局标识
    /// </summary>
    public Guid Gid { get; set; }

    /// <summary>
    /// 工作流标识
    /// </summary>
    public int WorkflowId { get; set; }

    /// <summary>
    /// 申请人标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 详情
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 跳转地址
    /// </summary>
    public string TargetUrl { get; set; }

    /// <summary>
    /// 实体标识
    /// </summary>
    public int EntityId { get; set; }

    /// <summary>
    /// 附加数据
    /// </summary>
    public string AssoData { get; set; }

    /// <summary>
    /// 币种标识
    /// </summary>
    public int CurrencyId { get; set; }

    /// <summary>
    /// 申请金额
    /// </summary>
    public decimal Money { get; set; }

    /// <summary>
    /// 是否已撤销
    /// </summary>
    public bool Canceled { get; set; }

    /// <summary>
    /// 是否已结束
    /// </summary>
    public bool Finished { get; set; }

    /// <summary>
    /// 是否通过
    /// </summary>
    public bool Passed { get; set; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// 修改时间（UTC）
    /// </summary>
    public DateTime ModifiedUtc { get; set; }
}
