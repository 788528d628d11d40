using Ellevik.Api.Framework.Models;
using Ellevik.Data;

namespace Ellevik.Api.Models.PM;

/// <summary>
/// 生产单源数据模型
/// 方便在列表中直接编辑（对于列表模型不方便编辑的直接在源模型中添加）。
/// </summary>
public record ProductionListPreModel : BaseSourceModel
{
    /// <summary>
    /// 订单标题
    /// </summary>
    public string? PanelHeadTitle { get; set; }
}
