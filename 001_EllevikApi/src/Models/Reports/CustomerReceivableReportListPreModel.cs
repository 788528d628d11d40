using System.ComponentModel;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
namespace Ellevik.Api.Models.Reports
{
    /// <summary>
    /// 按客户统计应收账款表列表预备模型
    /// </summary>
    public record CustomerReceivableReportListPreModel : BaseSourceModel
    {
        #region 属性

        /// <summary>
        /// 面板头信息
        /// </summary>
        public string? PanelHeadTitle { get; set; }

        /// <summary>
        /// 时间区间-起始
        /// </summary>
        [DisplayName("时间区间")]
        public DateTime RangeStart { get; set; }

        /// <summary>
        /// 时间区间-结束
        /// </summary>
        [DisplayName("时间区间")]
        public DateTime RangeEnd { get; set; }

        /// <summary>
        /// 客户信息列表
        /// </summary>
        [DisplayName("客户信息")]
        public IEnumerable<SelectListItem>? UserinfoList { get; set; }

        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string? SearchText { get; set; }
        #endregion
    }
}
