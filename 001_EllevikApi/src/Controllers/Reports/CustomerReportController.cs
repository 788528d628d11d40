/*
 * Serves the customer statistics report through two endpoints. The preload sets the panel title
 * and a default date range and lets the model factory add the rest. The list returns one page of
 * customers in the 正常 status with their report figures. It is scoped to the current user's
 * subordinate user ids and narrowed to one salesperson only when that id is among them.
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

[Route("api/reports/customerreport")]
public class CustomerReportController : BaseAuthorizeController
{
    #region Fields

    private readonly ICustomerService _customerService;
    private readonly IDeptService _deptService;
    private readonly IReportModelFactory _reportModelFactory;

    #endregion

    #region Ctor

    public CustomerReportController(ICustomerService customerService,
        IDeptService deptService,
        IReportModelFactory reportModelFactory)
    {
        _customerService = customerService;
        _deptService = deptService;
        _reportModelFactory = reportModelFactory;
    }

    #endregion

    /// <summary>
    /// 客户统计预加载
    /// </summary>
    /// <returns></returns>
    [HttpGet("listpre")]
    public async Task<IActionResult> GetListPre()
    {
        var (startDate, endDate) =
            CommonHelper.ConvertToUtcRangeWithDefault("", "",true);
        // RangeStart and RangeEnd come from the helper's default because both bounds are passed
        // empty.
        var model = new CustomerReportListPreModel
        {
            PanelHeadTitle = "客户统计",
            RangeStart = startDate,
            RangeEnd = endDate,
        };
        model = await _reportModelFactory.PrepareCustomerReportListPreModelAsync(model);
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
        // With ids {3, 7}, salesId 7 narrows the scope to {7}, while salesId 5 or 0 keeps both.
        if (salesId > 0 && userinfoIds.Contains(salesId))
        {
            userinfoIds = new[] { salesId };
        }

        var model = new CustomerReportPagedListModel
        {
            Page = page,
            PageSize = pageSize
        };
        var customers = await _customerService.GetPagedListAsync(CustomerStatus.正常, userinfoIds, searchText, "",
            model.PageIndex, model.PageSize);
        // storeId, year, month and salesId play no part in the customer query; they reach only the
        // factory.
        model = await _reportModelFactory.PrepareCustomerReportPagedListModelAsync(model, customers, storeId, year, month, salesId);
        return Json(model);
    }
}
