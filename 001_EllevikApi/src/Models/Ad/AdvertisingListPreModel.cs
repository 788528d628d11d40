using Microsoft.AspNetCore.Mvc.Rendering;

using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Ad;

/// <summary>
/// Represents an advertising pre-selected list model
/// </summary>
public record AdvertisingListPreModel : BaseSourceModel
{
    #region Properties

    /// <summary>
    /// Gets or sets the panel name
    /// </summary>
    public string PanelHeadTitle { get; set; }

    /// <summary>
    /// Gets or sets the language list
    /// </summary>
    public IEnumerable<SelectListItem> LanguageList { get; set; }

    /// <summary>
    /// Gets or sets the advertising type
    /// </summary>
    public IEnumerable<SelectListItem> AdvertisingTypeList { get; set; }
    #endregion
}
