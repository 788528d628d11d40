/*
 * Holds the starting data for a shipment report list page: a heading, a date range, dropdown
 * option lists and search text.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Reports
{
    public record ShipmentReportListPreModel : BaseSourceModel
    {
        public string PanelHeadTitle { get; set; }

        public DateTime RangeStart { get; set; }

        public DateTime RangeEnd { get; set; }

        /// <summary>
        /// ASP.NET Core MVC SelectListItem entries, each with display text and a value, suited to
        /// rendering dropdown options.
        /// </summary>
        public IEnumerable<SelectListItem> StatusList { get; set; }

        public IEnumerable<SelectListItem> UserinfoList { get; set; }

        public string SearchText { get; set; }
    }
}
