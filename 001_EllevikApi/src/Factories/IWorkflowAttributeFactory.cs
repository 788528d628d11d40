using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;
using Ellevik.Core.Domain.Workflows;

namespace Ellevik.Api.Factories;

public partial interface IWorkflowAttributeFactory
{
    /// <summary>
    /// 获取 流程 表单 Html
    /// </summary>
    /// <param name="workflowId">流程Id</param>
    /// <param name="fromFilter">是否是过滤器</param>
    /// <returns>html</returns>
    Task<string> GetWorkflowAttributeHtmlAsync(int workflowId, bool fromFilter = false);

    /// <summary>
    /// 获取 流程 表单 值 列表
    /// </summary>
    /// <param name="workflowApprovalId">流程审批Id</param>
    /// <returns></returns>
    Task<Dictionary<string, object>> GetWorkflowAttributeValuesAsync(int workflowApprovalId);

    /// <summary>
    /// Returns the form values for one approval as strings, for a detail view. It takes both the
    /// workflow id and the approval id, while GetWorkflowAttributeValuesAsync takes only the
    /// approval id and returns object values.
    /// </summary>
    Task<Dictionary<string, string>> GetWorkflowAttributeForDetailAsync(int workflowId, int workflowApprovalId);

    /// <summary>
    /// Saves submitted form values for one approval of a workflow; one call covers both the insert
    /// and update cases. Callers using a named argument must spell it AttributeValues, with the
    /// capital A, as declared.
    /// </summary>
    Task InsertOrUpdateAttributeAsync(int workflowId,int workflowApprovalId, Dictionary<string, string> AttributeValues);
}
