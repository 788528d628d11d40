/*
 * Groups the data shared across the site into one object: store details, the Menus and Footbars
 * lists (both of UserMenuModel), languages and locale strings.
 */
namespace Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;
using System.Collections.Generic;

/// <summary>
/// Represents a general model
/// </summary>
public partial class GeneralModel
{
    public StoreSiteModel Store { get; set; }

    public IEnumerable<UserMenuModel> Menus { get; set; }

    public IEnumerable<UserMenuModel> Footbars { get; set; }

    public IEnumerable<UserLanguage> Languages { get; set; }
    /// <summary>
    /// Maps string keys to string values; with no initializer it stays null until assigned.
    /// </summary>
    public Dictionary<string, string> LocaleResources { get; set; }
}
