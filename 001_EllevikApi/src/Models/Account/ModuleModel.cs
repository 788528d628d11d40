using FluentValidation;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Framework.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Account;
/// <summary>
/// Represents a Module modle
/// </summary>
public partial record ModuleModel : BaseEllevikEntityModel
{
    #region Ctor
    /// <summary>
    /// Collections start empty rather than null, so a form or list can enumerate them before
    /// anything is loaded.
    /// </summary>
    public ModuleModel()
    {
        // A mutable List, so per-language entries can be added one at a time.
        Locales = new List<ModuleLocalizedModel>();
        // Empty arrays cannot be added to, so these option lists are replaced as a whole when
        // filled.
        ParentModuleList = Array.Empty<SelectListItem>();
        ModulePurposeList = Array.Empty<SelectListItem>();
        ModuleTypeList = Array.Empty<SelectListItem>();
    }
    #endregion
    #region Properties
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
    /// Gets or sets a target url
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.TargetUrl")]
    public string TargetUrl { get; set; }
    /// <summary>
    /// Gets or sets a icon name (css)
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.IconName")]
    public string IconName { get; set; }
    /// <summary>
    /// Gets or sets a module purpose Id
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.ModulePurpose")]
    public int ModulePurposeId { get; set; }
    /// <summary>
    /// Gets or sets a module type Id
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.ModuleType")]
    public int ModuleTypeId { get; set; }
    /// <summary>
    /// Gets or sets the module description
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.Description")]
    public string Description { get; set; }
    /// <summary>
    /// Gets or sets a parent module Id
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.ParentModule")]
    public int ParentModuleId { get; set; }
    /// <summary>
    /// Gets or sets the module active status
    /// </summary>
    [EllevikResourceDisplayName("Admin.Master.Modules.Fields.Active")]
    public bool Active { get; set; }
    /// <summary>
    /// Translations of the module name. Each entry names its language through LanguageId.
    /// </summary>
    public IList<ModuleLocalizedModel> Locales { get; set; }
    /// <summary>
    /// Dropdown options backing ParentModuleId, ModulePurposeId and ModuleTypeId.
    /// </summary>
    public IEnumerable<SelectListItem> ParentModuleList { get; set; }
    public IEnumerable<SelectListItem> ModulePurposeList { get; set; }
    public IEnumerable<SelectListItem> ModuleTypeList { get; set; }
    #endregion
}
