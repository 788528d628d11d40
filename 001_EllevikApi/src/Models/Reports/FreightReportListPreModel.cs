using System.ComponentModel.DataAnnotations;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Collections.Generic;

namespace Ellevik.Api.Models.Reports
{
    ///<summary>
    /// 出货报表列表 - 页面初始化数据
    /// </summary>
    public record FreightReportListPreModel : BaseSourceModel
    {
        /// <summary>
        /// 面板 Head 标题
        /// </summary>
        public string PanelHeadTitle { get; set; }

        /// <summary>
        /// 制单员列表
        /// </summary>
        public IEnumerable<SelectListItem> UserinfoList { get; set; }
    }
}
