namespace Ellevik.Api.Framework.Models;

/// <summary>
/// 表头列
/// </summary>
public partial class TableOptionsModel
{
    /// <summary>
    /// 字段
    /// </summary>
    public string Field { get; set; }

    /// <summary>
    /// 标题
    /// </summary>
    public string Header { get; set; }

    /// <summary>
    /// 字段类型（text、money、datetime、boole 等）
    /// </summary>
    public string FieldType { get; set; }

    /// <summary>
    /// 列宽（如 100px）
    /// </summary>
    public string Width { get; set; }
}
