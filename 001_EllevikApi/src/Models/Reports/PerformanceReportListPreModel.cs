using System;
using System.ComponentModel.DataAnnotations;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Reports
{
    ///<summary>
    /// 销售业绩报表 - 页面初始化数据
    /// </summary>
    public record PerformanceReportListPreModel : BaseSourceModel
    {
        /// <summary>
        /// 面板 Head 标题
        /// </summary>
        public string PanelHeadTitle { get; set; }

        /// <summary>
        /// 数据查询-开始时间
        /// </summary>
        public DateTime RangeStart { get; set; }

        /// <summary>
        /// 数据查询-结束时间
        /// </summary>
        public DateTime RangeEnd { get; set; }

        /// <summary>
        /// 制单员列表
        /// </summary>
        public IEnumerable<SelectListItem> UserinfoList { get; set; }

        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string SearchText { get; set; }
    }
}
