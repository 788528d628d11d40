using Ellevik.Api.Framework.Mvc.ModelBinding;

namespace Ellevik.Api.Models.Account;
/// <summary>
/// Represents a Module tree list model
/// </summary>
public partial record ModuleTreeListModel
{
    #region Properties
    /// <summary>
    /// Declared here because this record does not derive from BaseEllevikEntityModel, unlike
    /// ModuleModel.
    /// </summary>
    public int Id { get; set; }
    /// <summary>
    /// Gets or sets a module name
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.ModuleName")]
    public string ModuleName { get; set; }
    /// <summary>
    /// Gets or sets a module system name (code name)
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.ModuleSystemName")]
    public string ModuleSystemName { get; set; }
    /// <summary>
    /// Gets or sets a module type name
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.ModuleType")]
    public string ModuleTypeName { get; set; }
    /// <summary>
    /// Gets or sets a target url
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.TargetUrl")]
    public string TargetUrl { get; set; }
    /// <summary>
    /// Gets or sets a parent module name
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.ParentModule")]
    public string ParentModuleName { get; set; }
    /// <summary>
    /// Gets or sets the module active status
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.Active")]
    public bool Active { get; set; }
    /// <summary>
    /// Nested nodes of the same type, so the tree can be any depth. It is not set here, so it is
    /// null until filled, and a leaf may hold null or an empty sequence.
    /// </summary>
    public IEnumerable<ModuleTreeListModel> Children { get; set; }
    #endregion
}
