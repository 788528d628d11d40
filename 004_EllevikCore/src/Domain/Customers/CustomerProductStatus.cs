using System.ComponentModel;

namespace Ellevik.Core.Domain.Customers;

/// <summary>
/// 客户产品状态
/// </summary>
public enum CustomerProductStatus
{
    /// <summary>
    /// 编辑中
    /// </summary>
    [Description("编辑中")]
    OnEditing = 10,

    /// <summary>
    /// 未添加（来自订单）
    /// </summary>
    [Description("未添加")]
    NotAdd = 20,

    /// <summary>
    /// 待审批
    /// </summary>
    [Description("待审批")]
    OnAudit = 30,

    /// <summary>
    /// 审批通过
    /// </summary>
    [Description("审批通过")]
    Approved = 40,

    /// <summary>
    /// 已拒绝
    /// </summary>
    [Description("已拒绝")]
    Refused = 50
}
