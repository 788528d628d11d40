/*
 * Holds the inputs for a contract settlement list view: a title, a contract status filter id and
 * search text, with dropdown options for status, users and sort type.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Finance;

public record ContractSettlementListPreModel : BaseSourceModel
{
    public string PanelHeadTitle { get; set; }
    public int ContractStatusId { get; set; }
    public string SearchText { get; set; }
    public IEnumerable<SelectListItem> StatusList { get; set; }
    public IEnumerable<SelectListItem> UserinfoList { get; set; }
    public IEnumerable<SelectListItem> SortTypeList { get; set; }
}
