namespace Ellevik.Core.Utility;

/// <summary>
/// Excel 单元格信息
/// </summary>
public partial class ExcelCellInfo
{
    /// <summary>
    /// 行号（从 1 开始）
    /// </summary>
    public int RowIndex { get; set; }

    /// <summary>
    /// 列号（从 1 开始）
    /// </summary>
    public int ColumnIndex { get; set; }

    /// <summary>
    /// 单元格地址（如 A1）
    /// </summary>
    public string CellReference { get; set; }

    /// <summary>
    /// 单元格文本
    /// </summary>
    public string Value { get; set; }
}
