using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Shipments;

/// <summary>
/// 物流用户实体模型
/// </summary>
public record LogisticsListPreModel : BaseSourceModel
{
    /// <summary>
    /// 面板标题
    /// </summary>
    public string PanelHeadTitle { get; set; }

    /// <summary>
    /// 合同状态Id选择项
    /// </summary>
    public int ContractStatusId { get; set; }

    /// <summary>
    /// 搜索关键字
    /// </summary>
    public string? SearchText { get; set; }

    /// <summary>
    /// 负责人选择项
    /// </summary>
    public IEnumerable<SelectListItem>? UserinfoList { get; set; }

    /// <summary>
    /// 排序方式
    /// </summary>
    public IEnumerable<SelectListItem>? SortTypeList { get; set; }
}
