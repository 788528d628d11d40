/*
 * Holds what a receivable report list view starts from: a title, a date range, user options for a
 * select list and a search text.
 */
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Ellevik.Api.Models.Reports
{
    /// <summary>
    /// 应收账款报表列表预查询数据模型
    /// </summary>
    public record ReceivableReportListPreModel : BaseSourceModel
    {
        public string PanelHeadTitle { get; set; }

        /// <summary>
        /// Both bounds are non-nullable and are DateTime.MinValue when never set.
        /// </summary>
        public DateTime RangeStart { get; set; }
        public DateTime RangeEnd { get; set; }

        public IEnumerable<SelectListItem> UserinfoList { get; set; }
        [MaxLength(50), HtmlTagsText]
        public string SearchText { get; set; }
    }
}
