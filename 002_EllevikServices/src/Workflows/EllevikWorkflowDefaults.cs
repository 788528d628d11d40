namespace Ellevik.Services.Workflows;

/// <summary>
/// Represents default values related to workflow services
/// </summary>
public static class EllevikWorkflowDefaults
{
    #region Workflow attribute control

    /// <summary>
    /// Gets a name of the attribute control model
    /// </summary>
    /// <param name="workflowAttributeId">Workflow attribute ID</param>
    /// <returns>Result</returns>
    public static string WorkflowAttributeControlModelName(int workflowAttributeId)
    {
        // The prefix is a format pattern, so attribute ID 5 gives "workflow_attribute_5".
        return string.Format(WorkflowAttributePrefix, workflowAttributeId);
    }

    /// <summary>
    /// Gets a prefix of attribute control name
    /// </summary>
    public static string WorkflowAttributePrefix => "workflow_attribute_{0}";

    #endregion
}
