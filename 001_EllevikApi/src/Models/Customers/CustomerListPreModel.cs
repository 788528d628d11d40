using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Customers;

/// <summary>
/// Filter and drop-down data for the customer list screen. The lists start as null despite their
/// non-null type, so they must be filled before rendering.
/// </summary>
public record CustomerListPreModel : BaseSourceModel
{
    /// <summary>
    /// Панельын Толгой хэсгийн гарчиг
    /// </summary>
    public string PanelHeadTitle { get; set; } = null!;
    public int CustomerStatusId { get; set; }
    public IEnumerable<SelectListItem> CustomerSourceList { get; set; } = null!;
    public IEnumerable<SelectListItem> CustomerAllocationTypeList { get; set; } = null!;    /// <summary>
    /// Ажилтны жагсаалт
    /// </summary>
    public IEnumerable<SelectListItem> UserinfoList { get; set; } = null!;
    /// <summary>
    /// Цэгцлэх төрлийн жагсаалт
    /// </summary>
    public IEnumerable<SelectListItem> SortTypeList { get; set; } = null!;
    /// <summary>
    /// Хайлт
    /// </summary>
    public string SearchText { get; set; } = null!;

}
