using Ellevik.Api.Models.Workflows;
using Ellevik.Core.Domain.Workflows;

namespace Ellevik.Api.Factories;

/// <summary>
/// Workflow approval. The model is prepared from one workflow. An approval names the acting user,
/// the workflow, the entity id and a target url. assoData defaults to empty. Posting an audit takes
/// the approving user's record and returns a bool result.
/// </summary>
public interface IWorkflowApprovalFactory
{
    /// <summary>
    /// 准备工作流程审批模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="workflow"></param>
    /// <returns></returns>
    Task<WorkflowApprovalModel> PrepareWorkflowApprovalModelAsync(WorkflowApprovalModel model, Workflow workflow);

    /// <summary>
    /// 审批工作流程
    /// </summary>
    /// <param name="workflowId"></param>
    /// <param name="title"></param>
    /// <param name="entityId"></param>
    /// <param name="targetUrl"></param>
    /// <param name="assoData"></param>
    /// <param name="description"></param>
    /// <param name="userinfoId"></param>
    /// <returns></returns>
    Task<bool> ApprovalWorkflowAsync(int userinfoId, int workflowId, string title, string description,
        int entityId, string targetUrl, string assoData = "");

    /// <summary>
    /// 提交审核
    /// </summary>
    /// <param name="model"></param>
    /// <param name="workflowApprovalUser"></param>
    /// <returns></returns>
    Task<bool> PostAuditAsync(AuditModel model, WorkflowApprovalUser workflowApprovalUser);
}
