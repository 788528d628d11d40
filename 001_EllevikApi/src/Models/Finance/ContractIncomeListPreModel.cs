/*
 * Carries what a contract income list view needs before rows load: a panel title, a status filter,
 * search text, and user and sort dropdown options.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Finance;

public record ContractIncomeListPreModel : BaseSourceModel
{
    public string PanelHeadTitle { get; set; }
    public int Status { get; set; }
    public IEnumerable<SelectListItem> UserinfoList { get; set; }
    public IEnumerable<SelectListItem> SortTypeList { get; set; }
    public string SearchText { get; set; }
}
