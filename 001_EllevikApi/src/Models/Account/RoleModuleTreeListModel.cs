using System.Collections.Generic;

namespace Ellevik.Api.Models.Account;

/// <summary>
/// Represents a node of the role permission tree: a module, a permission or a button
/// </summary>
public partial record RoleModuleTreeListModel
{
    /// <summary>
    /// Gets or sets the node id: a module id, or "{PermissionType}_{moduleId}" for a permission node
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets a module name
    /// </summary>
    public string ModuleName { get; set; }

    /// <summary>
    /// Gets or sets a module system name (code name)
    /// </summary>
    public string ModuleSystemName { get; set; }

    /// <summary>
    /// Gets or sets a module type Id (0 for a permission node)
    /// </summary>
    public int ModuleTypeId { get; set; }

    /// <summary>
    /// Gets or sets a module type name
    /// </summary>
    public string ModuleTypeName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the node is checked
    /// </summary>
    public bool IsChecked { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether only part of the node's children are checked
    /// </summary>
    public bool HalfChecked { get; set; }

    /// <summary>
    /// Child nodes; null for a leaf
    /// </summary>
    public IList<RoleModuleTreeListModel> Children { get; set; }
}
