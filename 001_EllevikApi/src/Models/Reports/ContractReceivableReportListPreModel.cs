/*
 * Carries the data for the contract receivable report list page: a panel title, option lists for
 * status and user dropdowns, and a keyword search string.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;

namespace  Ellevik.Api.Models.Reports;

public record ContractReceivableReportListPreModel : BaseSourceModel
{
    public string PanelHeadTitle { get; set; }
    public IEnumerable<SelectListItem> StatusList { get; set; }
    public IEnumerable<SelectListItem> UserinfoList { get; set; }

    /// <summary>
    /// 搜索，关键字搜索
    /// </summary>
    public string SearchText { get; set; }
}
