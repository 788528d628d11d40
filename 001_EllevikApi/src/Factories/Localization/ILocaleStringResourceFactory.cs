/*
 * Handles locale string resources for one language: it shapes a paged entity list into a paged
 * list model, imports rows read from Excel, and exports a paged list to Excel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Api.Models.Localization;
using Ellevik.Core;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Utility;

namespace Ellevik.Api.Factories.Localization
{
    /// <summary>
    /// 基础数据语言包
    /// </summary>
    public partial interface ILocaleStringResourceFactory
    {
        /// <summary>
        /// 准备基础数据语言包 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="localeStringResourceList">基础数据语言包列表</param>
        /// <returns></returns>
        Task<LocaleStringResourcePagedListModel> PrepareLocaleStringResourcePagedListModelAsync(
            LocaleStringResourcePagedListModel model, IPagedList<LocaleStringResource> localeStringResourceList);

        /// <summary>
        /// Takes rows already parsed into ExcelCellInfo for the given language, so reading the
        /// workbook happens before this call; the result is an int.
        /// </summary>
        Task<int> ImportFromExcelAsync(Language language, List<ExcelCellInfo> dataList);

        /// <summary>
        /// 导出基础数据语言包到excel
        /// </summary>
        /// <param name="language">语言包</param>
        /// <param name="localeStringResourcePagedList"></param>
        /// <returns></returns>
        Task<string> ExportToExcelAsync(Language language, IPagedList<LocaleStringResource> localeStringResourcePagedList);
    }
}
