/*
 * Serves the customer receivable report for customers in the 正常 status through four endpoints: a
 * preload with a default date range, a paged list, a refresh that rewrites each customer's monthly
 * record, and an Excel export that returns a URL. Every data endpoint first limits customers to
 * the current user's subordinate user ids, optionally narrowed to one salesperson. Each then
 * passes storeId, year and month on to the model factory or the monthly record service.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories.Reports;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Services.Account;
using Ellevik.Services.Customers;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Reports;

[Route("api/reports/customerreceivablereport")]
public class CustomerReceivableReportController : BaseAuthorizeController
{
    #region Fields

    private readonly ICustomerService _customerService;
    private readonly ICustomerMonthlyRecordService _customerMonthlyRecordService;
    private readonly IDeptService _deptService;
    private readonly IReportModelFactory _reportModelFactory;

    #endregion

    #region Ctor

    public CustomerReceivableReportController(ICustomerService customerService,
        ICustomerMonthlyRecordService customerMonthlyRecordService,
        IDeptService deptService, 
        IReportModelFactory reportModelFactory)
    {
        _customerService = customerService;
        _customerMonthlyRecordService = customerMonthlyRecordService;
        _deptService = deptService;
        _reportModelFactory = reportModelFactory;
    }

    #endregion

    /// <summary>
    /// 客户应收统计预加载
    /// </summary>
    /// <returns></returns>
    [HttpGet("listpre")]
    public async Task<IActionResult> GetListPre()
    {
        var (startDate, endDate) =
            CommonHelper.ConvertToUtcRangeWithDefault("", "",true);
        var model = new CustomerReceivableReportListPreModel
        {
            PanelHeadTitle = "客户应收统计",
            RangeStart = startDate,
            RangeEnd = endDate,
        };
        model = await _reportModelFactory.PrepareCustomerReceivableReportListPreModelAsync(model);
        return Json(model);
    }

    /// <summary>
    /// 获取列表数据
    /// </summary>
    /// <returns></returns>
    [HttpGet("list")]
    public async Task<IActionResult> GetList(int storeId = 0, int year = 0, int month = 0,int salesId = 0, string searchText = "",
        int page = 1, int pageSize = 0)
    {
        var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);
        // salesId replaces the scope only when it is one of the subordinate ids; otherwise the
        // whole scope stays. For example, ids {3, 7} with salesId 5 still lists both.
        if (salesId > 0 && userinfoIds.Contains(salesId))
        {
            userinfoIds = new[] { salesId };
        }

        // The PageIndex and PageSize read by the next call come from these two values. pageSize
        // defaults to 0 and is left to the model to interpret.
        var model = new CustomerReceivableReportPagedListModel
        {
            Page = page,
            PageSize = pageSize
        };
        var customers = await _customerService.GetPagedListAsync(CustomerStatus.正常, userinfoIds, searchText, "",
            model.PageIndex, model.PageSize);
        model = await _reportModelFactory.PrepareCustomerReceivableReportPagedListModelAsync(model, customers, storeId, year, month, salesId);
        return Json(model);
    }

    /// <summary>
    /// 刷新列表
    /// </summary>
    /// <returns></returns>
    [HttpGet("refresh")]
    public async Task<IActionResult> Refresh(int storeId = 0, int year = 0, int month = 0,int salesId = 0, string searchText = "")
    {
        var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);
        if (salesId > 0 && userinfoIds.Contains(salesId))
        {
            userinfoIds = new[] { salesId };
        }
        // Page index 0 with int.MaxValue as the page size loads every matching customer in one
        // page, so refresh ignores paging.
        var customers = await _customerService.GetPagedListAsync(CustomerStatus.正常, userinfoIds, searchText, "", 0, int.MaxValue);
        // Each customer costs one read and one write, awaited in turn, so request time grows with
        // the number of customers. Year and month default to 0 and are passed through as given.
        foreach (var customer in customers)
        {
            var record = await _customerMonthlyRecordService.GetCustomerMonthlyRecordAsync(storeId, customer.Id, year, month);
            await _customerMonthlyRecordService.UpdateCustomerMonthlyRecordRecordAsync(record);
        }

        // Only a success status is returned, not the list, so callers request the list again to
        // see the updated records.
        return Success();
    }

    /// <summary>
    /// 表格导出
    /// </summary>
    /// <returns></returns>
    [HttpGet("export")]
    public async Task<IActionResult> Export(int storeId = 0, int year = 0, int month = 0,int salesId = 0, string searchText = "")
    {
        var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);
        if (salesId > 0 && userinfoIds.Contains(salesId))
        {
            userinfoIds = new[] { salesId };
        }

        var model = new CustomerReceivableReportPagedListModel();
        // Export uses the same unpaged load as Refresh, so the file covers all matching customers
        // rather than the current page.
        var customers = await _customerService.GetPagedListAsync(CustomerStatus.正常, userinfoIds, searchText, "", 0, int.MaxValue);
        model = await _reportModelFactory.PrepareCustomerReceivableReportPagedListModelAsync(model, customers, storeId, year, month, salesId);

        var exportFilePath = await _reportModelFactory.ExportCustomerReceivableReportToExcelAsync(model);
        var url = CurrentStore.Url+exportFilePath;
        return Json(url);
    }
}
