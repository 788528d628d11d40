/*
 * Serves the contract receivable report through three endpoints: a preload for the page header and
 * filters, a list, and an export that produces an Excel file and returns its URL. List and export
 * scope the data the same way. They start from the caller's subordinate user ids, optionally
 * narrow them to one salesperson, and keep only contracts in the ExecutingOrder status. The report
 * service fetches the contracts, and the model factory turns them into the model that the endpoint
 * returns or exports.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories.Reports;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Customers;
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Domain.Stores;
using Ellevik.Services.Account;
using Ellevik.Services.Customers;
using Ellevik.Services.Directory;
using Ellevik.Services.Media;
using Ellevik.Services.Reports;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Controllers.Reports;

[Route("api/reports/contractreceivablereport")]
public class ContractReceivableReportController : BaseAuthorizeController
{
    #region Fields

    private readonly IDeptService _deptService;
    private readonly IReportService _reportService;
    private readonly IReportModelFactory _reportModelFactory;

    #endregion

    #region Ctor

    public ContractReceivableReportController(IDeptService deptService,
        IReportService reportService,
        IReportModelFactory reportModelFactory)
    {
        _deptService = deptService;
        _reportService = reportService;
        _reportModelFactory = reportModelFactory;
    }

    #endregion

    /// <summary>
    /// 合同应收统计预加载.
    /// </summary>
    /// <returns></returns>
    [HttpGet("listpre")]
    public async Task<IActionResult> GetListPre()
    {
        var model = new ContractReceivableReportListPreModel
        {
            PanelHeadTitle = "合同应收统计"
        };
        model = await _reportModelFactory.PrepareContractReceivableReportListPreModelAsync(model);
        return Json(model);
    }

    /// <summary>
    /// 获取列表数据
    /// </summary>
    /// <returns></returns>
    [HttpGet("list")]
    public async Task<IActionResult> GetList(int storeId = 0, int salesId = 0, string searchText = "")
    {
        var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);
        // A salesId narrows the scope only when it is already inside it. With ids {3, 7, 9},
        // salesId 7 gives {7}, while salesId 12 or 0 keeps all three, so an out-of-scope
        // salesperson is ignored rather than rejected.
        if (salesId > 0 && userinfoIds.Contains(salesId))
        {
            userinfoIds = new[] { salesId };
        }
        var model = new ContractReceivableReportPagedListModel();
        // Only contracts in ExecutingOrder status reach the report, and no paging is applied, so
        // the whole matching set is loaded.
        var signedStatuses = new[] {(int)ContractStatus.ExecutingOrder};
        var contracts = await _reportService.GetContractListAsync(storeId, userinfoIds, signedStatuses, searchText);
        model = await _reportModelFactory.PrepareContractReceivableReportPagedListModelAsync(model, userinfoIds, contracts, storeId, salesId, searchText);
        return Json(model);
    }

    /// <summary>
    /// 表格导出
    /// </summary>
    /// <returns></returns>
    [HttpGet("export")]
    public async Task<IActionResult> Export(int storeId = 0, int salesId = 0, string searchText = "")
    {
        var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);
        if (salesId > 0 && userinfoIds.Contains(salesId))
        {
            userinfoIds = new[] { salesId };
        }

        var model = new ContractReceivableReportPagedListModel();
        var signedStatuses = new[] {(int)ContractStatus.ExecutingOrder};
        var contracts = await _reportService.GetContractListAsync(storeId, userinfoIds, signedStatuses, searchText);
        // This runs the same query as GetList; the extra true argument is the only difference in
        // how the factory prepares the model before export.
        model = await _reportModelFactory.PrepareContractReceivableReportPagedListModelAsync(model, userinfoIds, contracts, storeId, salesId, searchText, true);

        var exportFilePath = await _reportModelFactory.ExportContractReceivableReportToExcelAsync(model);
        // The factory's path is appended directly to the store URL, so the client receives a full
        // link instead of the file itself.
        var url = CurrentStore.Url + exportFilePath;
        return Json(url);
    }
}
