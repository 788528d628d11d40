using Ellevik.Api.Models.Common;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.PM;

/// <summary>
/// 生产单列表分页模型
/// </summary>
public record ProductionPagedListModel : BasePagedModel
{
    /// <summary>
    /// 标题
    /// </summary>
    public string? Title { get; set; }
}
