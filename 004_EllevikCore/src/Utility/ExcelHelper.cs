/*
 * Reads and writes xlsx files through EPPlus (OfficeOpenXml). ImportExcel flattens the used range
 * of the first worksheet into one ExcelCellInfo per cell. ExportExcel writes string rows into a
 * new sheet, saves it under the web root through CommonHelper.DefaultFileProvider and returns the
 * site-relative address.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using OfficeOpenXml;

namespace Ellevik.Core.Utility;

/// <summary>
/// Excel 帮助
/// </summary>
public static partial class ExcelHelper
{
    /// <summary>
    /// 读取上传文件第一个工作表的全部单元格
    /// </summary>
    public static List<ExcelCellInfo> ImportExcel(IFormFile file)
    {
        var result = new List<ExcelCellInfo>();
        using var stream = file.OpenReadStream();
        using var package = new ExcelPackage(stream);
        var sheet = package.Workbook.Worksheets.FirstOrDefault();
        // A workbook with no sheets, or an empty first sheet, gives an empty list rather than an
        // error.
        if (sheet?.Dimension == null)
            return result;

        foreach (var cell in sheet.Cells[sheet.Dimension.Address])
        {
            // String cells keep their raw value; numbers, dates and other types use the formatted
            // Text as shown in Excel.
            result.Add(new ExcelCellInfo
            {
                RowIndex = cell.Start.Row,
                ColumnIndex = cell.Start.Column,
                CellReference = cell.Address,
                Value = cell.Value as string ?? cell.Text ?? string.Empty
            });
        }

        return result;
    }

    /// <summary>
    /// 把行数据（首行为表头）写成 xlsx 保存到网站目录 path 下，返回文件的相对地址
    /// </summary>
    /// <param name="fileName">文件名（不含扩展名）</param>
    /// <param name="rows">行数据</param>
    /// <param name="sheetName">工作表名，为空时用 Sheet1</param>
    /// <param name="path">网站根目录下的目录，如 files\download\</param>
    public static string ExportExcel(string fileName, IList<string[]> rows, string sheetName, string path)
    {
        // Example: path "files\download\" becomes "/files/download/", which is mapped through
        // "~/files/download/" to the web root. CreateDirectory does nothing if the folder exists.
        var directory = "/" + path.Replace('\\', '/').Trim('/') + "/";
        var physicalDirectory = CommonHelper.DefaultFileProvider.MapPath("~" + directory);
        CommonHelper.DefaultFileProvider.CreateDirectory(physicalDirectory);

        using (var package = new ExcelPackage())
        {
            var sheet = package.Workbook.Worksheets.Add(string.IsNullOrEmpty(sheetName) ? "Sheet1" : sheetName);
            // EPPlus cells are 1-based, so rows[0][0] lands in A1. Rows may have different
            // lengths.
            for (var row = 0; row < rows.Count; row++)
            {
                for (var column = 0; column < rows[row].Length; column++)
                    sheet.Cells[row + 1, column + 1].Value = rows[row][column];
            }

            if (rows.Count > 0)
                sheet.Row(1).Style.Font.Bold = true;

            package.SaveAs(new FileInfo(Path.Combine(physicalDirectory, fileName + ".xlsx")));
        }

        // Returns the forward-slash site address built above, not the physical path it was saved
        // to.
        return directory + fileName + ".xlsx";
    }
}
