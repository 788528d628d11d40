/*
 * Turns locale string resources into grid rows for a paged list. It also imports one language's
 * resource values from parsed spreadsheet cells, and exports resources to a workbook built from a
 * template. Import reads the language's full resource list once, changes matching entries in that
 * list and queues names it has not seen. It then saves the updates before the inserts. Export
 * takes its header texts from the localization service, writes the file under the download folder
 * and returns that file's relative URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Utility;
using Ellevik.Api.Models.Localization;
using Ellevik.Services.Localization;
using Ellevik.Api.Framework.Models;
using OfficeOpenXml;
using System.IO;

namespace Ellevik.Api.Factories.Localization
{
    /// <summary>
    /// Represents the locale string resource model factory implementation
    /// </summary>
    public partial class LocaleStringResourceFactory : ILocaleStringResourceFactory
    {
        #region Fields

        /// <summary>
        /// Supplies the stored resources that import matches against, and receives the import's
        /// update and insert calls.
        /// </summary>
        private readonly ILocaleStringResourceService _localeStringResourceService;
        private readonly ILocalizationService _localizationService;

        #endregion

        #region Ctor

        public LocaleStringResourceFactory(
            ILocaleStringResourceService localeStringResourceService,
            ILocalizationService localizationService)
        {
            _localeStringResourceService = localeStringResourceService;
            _localizationService = localizationService;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Prepare locale string resource paged list model
        /// </summary>
        /// <param name="model">Paged list model to fill</param>
        /// <param name="localeStringResourceList">Paged list of locale string resources</param>
        /// <returns>Locale string resource paged list model</returns>
        public virtual async Task<LocaleStringResourcePagedListModel> PrepareLocaleStringResourcePagedListModelAsync(
            LocaleStringResourcePagedListModel model,
            IPagedList<LocaleStringResource> localeStringResourceList)
        {
            // An empty page returns the model untouched, so DataSource and the paging data keep
            // whatever the caller set.
            if (!localeStringResourceList.Any())
            {
                return model;
            }

            // Each resource becomes a dictionary whose keys are the grid field names id,
            // languageId, resourceName and resourceValue.
            var dataSource = await localeStringResourceList.Select(localeStringResource =>
                    new Dictionary<string, object>
                    {
                        { "id", localeStringResource.Id },
                        { "languageId", localeStringResource.LanguageId },
                        { "resourceName", localeStringResource.ResourceName },
                        { "resourceValue", localeStringResource.ResourceValue }
                    })
                .ToListAsync();

            model.DataSource = dataSource;
            model.LoadPagedList(localeStringResourceList);

            return model;
        }

        /// <summary>
        /// Returns how many data rows had a non-blank name and either updated an existing resource
        /// or queued a new one.
        /// </summary>
        public virtual async Task<int> ImportFromExcelAsync(Language language, List<ExcelCellInfo> dataList)
        {
            var successNumber = 0;
            var maxRow = dataList.Max(d => d.RowIndex);
            // Row 1 holds the headers, so a sheet whose highest row index is 1 or less has no data
            // to import and returns 0.
            if (maxRow <= 1)
            {
                return 0;
            }

            // Loads every resource of the language as one page of size int.MaxValue, so names can
            // be matched in memory rather than queried per row.
            var beforeLocaleStringResourceList = (await _localeStringResourceService
                        .GetPagedListAsync(language.Id, "", 0, int.MaxValue, SortType.NameAsc))
                    .ToList();

            var importLocaleStringResourceList = new List<LocaleStringResource>();

            // Data cells are paired with header cells by column index, so the columns may come in
            // any order; a column whose header text matches neither switch case is ignored.
            var headders = dataList.FindAll(d => d.RowIndex == 1).ToList();
            for (var rowIndex = 2; rowIndex <= maxRow; rowIndex++)
            {
                var rows = dataList.FindAll(d => d.RowIndex == rowIndex).ToList();
                var resourceName = string.Empty;
                var resourceValue = string.Empty;
                LocaleStringResource existingResource;

                foreach (var title in headders)
                {
                    // A cell missing from this row yields an empty string, so a row with no value
                    // cell stores an empty value.
                    var value = rows.Find(rd => rd.ColumnIndex == title.ColumnIndex)?.Value.Trim() ?? string.Empty;

                    switch (title.Value)
                    {
                        case "名称":
                            resourceName = value;
                            break;
                        case "自定义的值":
                            resourceValue = value;
                            break;
                    }
                }

                if (!string.IsNullOrWhiteSpace(resourceName))
                {
                    // The name match uses string.Equals, so it is case-sensitive: two names that
                    // differ only in letter case count as different resources.
                    existingResource =
                            beforeLocaleStringResourceList.Find(lsr =>
                                lsr.ResourceName.Equals(resourceName));

                    if (existingResource == null)
                    {
                        // A new name that appears again later in the sheet keeps the first row's
                        // value; the repeat is skipped and not counted.
                        if (importLocaleStringResourceList.Find(lsr => lsr.ResourceName.Equals(resourceName)) != null)
                            continue;

                        importLocaleStringResourceList.Add(new LocaleStringResource
                        {
                            ResourceName = resourceName,
                            ResourceValue = resourceValue,
                            LanguageId = language.Id
                        });
                    }
                    else
                    {
                        // An existing name changes the loaded entity in place; if the name
                        // repeats, the last row's value wins and every repeat is counted.
                        existingResource.ResourceValue = resourceValue;
                    }

                    successNumber++;
                }
            }

            // The whole loaded list is passed, including entries no row touched.
            await _localeStringResourceService.UpdateAsync(beforeLocaleStringResourceList);

            await _localeStringResourceService.InsertAsync(importLocaleStringResourceList);

            return successNumber;
        }

        public virtual async Task<string> ExportToExcelAsync(Language language,
            IPagedList<LocaleStringResource> localeStringResourcePagedList)
        {
            // The stamp holds date, hours, minutes, seconds and hundredths, e.g. "25031409154207".
            var fileName = $"语言包_{language.LanguageName}_{DateTime.Now.ToString("yyMMddHHmmssff")}.xlsx";
            var filePath = CommonHelper.DefaultFileProvider.MapPath("~/files/template/general.xlsx");
            var newFilePath = CommonHelper.DefaultFileProvider.MapPath("~/files/download/" + fileName);

            // Deleting first ensures that a file with the same timestamped name is replaced rather
            // than reused.
            if (File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
            }

            var headerData = new List<TableOptionsModel>(3)
            {
                new TableOptionsModel
                {
                    Field = "serialNumber",
                    Header = await _localizationService.GetResourceAsync("common.serialNumber"),
                    FieldType = "text"
                },
                new()
                {
                    Field = "resourceName",
                    Header = await _localizationService.GetResourceAsync("localization.language.fields.resourceName"),
                    FieldType = "text"
                },
                new()
                {
                    Field = "resourceValue",
                    Header = await _localizationService.GetResourceAsync("localization.language.fields.resourceValue"),
                    FieldType = "text"
                }
            };
            var dataList = localeStringResourcePagedList.ToList();
            var columnLength = headerData.Count;
            // This text is written into any cell whose value is null or empty.
            var none = await _localizationService.GetResourceAsync("common.exportExcel.None");


            using (var excelPackage = new ExcelPackage(new FileInfo(filePath)))
            {
                var sheet = excelPackage.Workbook.Worksheets[0];

                #region 插入表头数据并格式    

                // Inserts two columns (the header count minus one) at column 1 and copies column
                // 1's style into them, so all three header columns share the template formatting.
                sheet.InsertColumn(1, columnLength - 1, 1);
                // Template row 2 already holds the first record; for example, 5 records insert 4
                // rows styled like row 2, so the data fills rows 2 to 6.
                if (dataList.Count > 1)
                {
                    sheet.InsertRow(2, dataList.Count - 1, 2);
                }

                var colIndex = 1;
                foreach (var header in headerData)
                {
                    sheet.Cells[1, colIndex].Value = header.Header;
                    colIndex++;
                }

                //插入数据并格式化
                var dataStartRow = 2; //数据开始

                for (var row = 0; row < dataList.Count; row++)
                {
                    colIndex = 1;
                    foreach (var header in headerData)
                    {
                        // The serial number is the 1-based position in this export, so the third
                        // record gets 3; the other columns are read by field name through
                        // CommonHelper.GetFieldValue.
                        var cellValue = header.Field.Equals("serialNumber")
                            ? (row + 1).ToString()
                            : (object)CommonHelper.GetFieldValue(dataList, row, header.Field);

                        sheet.Cells[dataStartRow, colIndex].Value = !string.IsNullOrEmpty(cellValue?.ToString())
                            ? cellValue
                            : none;
                        sheet.Row(dataStartRow).Height = 24;
                        colIndex++;
                    }

                    dataStartRow++;
                }

                #endregion

                #region 格式表格

                var minWidth = 6;
                var maxWidth = 60;

                // Column widths fit their content but are kept between 6 and 60.
                sheet.Cells.AutoFitColumns(minWidth, maxWidth);

                #endregion

                // Writes the workbook to the download path, not over the template it was opened
                // from.
                excelPackage.SaveAs(new FileInfo(newFilePath));
            }

            // 返回文件的URL或路径
            return $"/files/download/{fileName}";
        }

        #endregion
    }
}
