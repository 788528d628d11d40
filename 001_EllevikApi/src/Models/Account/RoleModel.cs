using System.Collections.Generic;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Account;

/// <summary>
/// Represents a Role model
/// </summary>
public partial record RoleModel : BaseEllevikEntityModel
{
    /// <summary>
    /// Gets or sets a role name
    /// </summary>
    public string RoleName { get; set; }

    /// <summary>
    /// Gets or sets the role description
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Translations of the role name and description, one per language
    /// </summary>
    public IList<RoleLocalizedModel> Locales { get; set; }
}
