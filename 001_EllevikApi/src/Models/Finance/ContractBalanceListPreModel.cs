using System.Collections.Generic;
using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Finance;

/// <summary>
/// 合同应收款查询请求参数
/// </summary>
public record ContractBalanceListPreModel : BaseSourceModel
{
    /// <summary>
    /// 页面标题
    /// </summary>
    public string PanelHeadTitle { get; set; }

    /// <summary>
    /// 合同状态
    /// </summary>
    public int ContractStatusId { get; set; }

    /// <summary>
    /// 搜索关键字
    /// </summary>
    public string SearchText { get; set; }

    /// <summary>
    /// 合同状态列表
    /// </summary>
    public IEnumerable<SelectListItem> StatusList { get; set; }

    /// <summary>
    /// 业务员列表
    /// </summary>
    public IEnumerable<SelectListItem> UserinfoList { get; set; }

    /// <summary>
    /// 排序字段列表
    /// </summary>
    public IEnumerable<SelectListItem> SortTypeList { get; set; }
}
