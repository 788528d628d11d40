/*
 * Holds what a sales report list view starts from: a title, a date range, four lists of select
 * options and a search text.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Reports
{
    /// <summary>
    /// 业务报表列表预查询数据模型
    /// </summary>
    public record SalesReportListPreModel : BaseSourceModel
    {
        public string PanelHeadTitle { get; set; }

        public DateTime RangeStart { get; set; }
        public DateTime RangeEnd { get; set; }

        /// <summary>
        /// Each SelectListItem carries the Text, Value and Selected fields that an MVC dropdown
        /// renders.
        /// </summary>
        public IEnumerable<SelectListItem> CustomerSourceList { get; set; }
        public IEnumerable<SelectListItem> CustomerAllocationTypeList { get; set; }
        public IEnumerable<SelectListItem> UserinfoList { get; set; }
        public IEnumerable<SelectListItem> SortTypeList { get; set; }

        /// <summary>
        /// MaxLength makes model validation reject search text longer than 50 characters.
        /// </summary>
        [MaxLength(50), HtmlTagsText]
        public string SearchText { get; set; }
    }
}
