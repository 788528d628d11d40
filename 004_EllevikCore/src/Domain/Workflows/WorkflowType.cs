namespace Ellevik.Core.Domain.Workflows;

/// <summary>
/// 工作流类型（值即工作流标识）
/// </summary>
public enum WorkflowType
{
    /// <summary>
    /// 订单审批
    /// </summary>
    报价风采审批 = 2,

    /// <summary>
    /// 运费支付申请单
    /// </summary>
    运费支付申请单 = 3,

    /// <summary>
    /// 客户商品审批
    /// </summary>
    Audit = 4
}
