using System.Collections.Generic;

namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 列表预查询模型基类（表头）
/// </summary>
public partial record BaseSourceModel : BaseEllevikModel
{
    /// <summary>
    /// 表头
    /// </summary>
    public IList<TableOptionsModel> HeaderData { get; set; } = new List<TableOptionsModel>();
}
