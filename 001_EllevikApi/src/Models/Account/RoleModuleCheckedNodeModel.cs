namespace Ellevik.Api.Models.Account;

/// <summary>
/// Represents a node of the role permission tree as submitted by the client
/// </summary>
public record RoleModuleCheckedNodeModel
{
    /// <summary>
    /// Gets or sets the node id (see RoleModuleTreeListModel.Id)
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the node is checked
    /// </summary>
    public bool IsChecked { get; set; }
}
