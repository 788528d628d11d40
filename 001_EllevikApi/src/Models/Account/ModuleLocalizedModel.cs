using FluentValidation;
using Ellevik.Api.Framework.Mvc.ModelBinding;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Models.Account;
/// <summary>
/// Represents a Module localized model
/// </summary>
public partial record ModuleLocalizedModel : ILocalizedLocaleModel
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
    /// Gets or sets a propery value
    /// </summary>
    [EllevikResourceDisplayName("Admin.Configuration.Languages.Fields.Locales.Fields.ModuleName")]
    public string ModuleName { get; set; }
    #endregion
}
