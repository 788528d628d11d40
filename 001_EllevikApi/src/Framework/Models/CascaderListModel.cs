using System.Collections.Generic;

namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 级联选择项
/// </summary>
public partial class CascaderListModel
{
    /// <summary>
    /// 显示文本
    /// </summary>
    public string Label { get; set; }

    /// <summary>
    /// 值
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// 子项
    /// </summary>
    public IList<CascaderListModel> Children { get; set; }
}
