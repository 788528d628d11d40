using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

/// <summary>
/// Adds the list's heading title and system name to BaseSourceModel.
/// </summary>
public record ProductListPreModel : BaseSourceModel
{
    /// <summary>
    /// 列表头
    /// </summary>
    public string PanelHeadTitle { get; set; }

    /// <summary>
    /// 系统名称
    /// </summary>
    public string SystemName { get; set; }

}
