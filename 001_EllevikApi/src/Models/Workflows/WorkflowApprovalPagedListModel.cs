using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Workflows;

/// <summary>
/// 审批主体列表模型
/// </summary>
public record WorkflowApprovalPagedListModel : BasePagedModel
{
}
