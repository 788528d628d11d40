using Ellevik.Api.Framework.Mvc.ModelBinding;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Models.Account;
/// <summary>
/// Represents a Role localized model
/// </summary>
public partial record RoleLocalizedModel : ILocalizedLocaleModel
{
    #region Properties
    /// <summary>
    /// Gets or sets a language id
    /// </summary>
    [EllevikResourceDisplayName("Admin.Configuration.Languages.Fields.Language")]
    public int LanguageId { get; set; }
    /// <summary>
    /// Gets or sets a locale
    /// </summary>
    [EllevikResourceDisplayName("Admin.Configuration.Languages.Fields.UniqueCode")]
    public string UniqueCode { get; set; }
    /// <summary>
    /// Gets or sets a locale
    /// </summary>
    [EllevikResourceDisplayName("Admin.Configuration.Languages.Fields.FlagImage")]
    public string FlagImage { get; set; }
    /// <summary>
    /// Gets or sets a locale resource
    /// </summary>
    [EllevikResourceDisplayName("Admin.Configuration.Languages.Fields.Locales.Fields.RoleName")]
    public string RoleName { get; set; }
    /// <summary>
    /// Gets or sets a property value
    /// </summary>
    [EllevikResourceDisplayName("Admin.Configuration.Languages.Fields.Locales.Fields.Description")]
    public string Description { get; set; }
    #endregion
}
