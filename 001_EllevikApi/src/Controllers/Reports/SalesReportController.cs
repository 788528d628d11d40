/*
 * Serves the per-salesperson performance summary: a setup endpoint with a default date range and a
 * paged list of users. The list limits users to the caller's subordinates, optionally narrowed to
 * one valid sales ID, and pages over the user records that match the search text. It then hands
 * the date range, the full ID set and that page of users to the report model factory, which builds
 * each row.
 */
using Ellevik.Api.Models.Reports;
using Ellevik.Api.Factories.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Data;
using Ellevik.Api.Framework.Controllers;

namespace Ellevik.Api.Controllers.Reports;

/// <summary>
/// 业绩统计报表控制器
/// </summary>
[Route("api/reports/salesreport")]
public class SalesReportController : BaseAuthorizeController {

	private readonly IUserinfoService _userinfoService;
	private readonly IDeptService _deptService;
	private readonly IReportModelFactory _reportModelFactory;

	public SalesReportController(IUserinfoService userinfoService,
		IDeptService deptService,
		IReportModelFactory reportModelFactory) {
		_userinfoService = userinfoService;
		_deptService = deptService;
		_reportModelFactory = reportModelFactory;
	}

	#region 列表
	[HttpGet("listpre")]
	public async Task<IActionResult> GetListPre() {
		// Empty strings stand for no client choice, so the helper's result for blank input becomes
		// the initial range.
		var rangeTuple = CommonHelper.ConvertToUtcRangeWithDefault("", "");
		var rangeStart = rangeTuple.rangeStartDateUtc;
		var rangeEnd = rangeTuple.rangeEndDateUtc;

		var model = new SalesReportListPreModel() {
			PanelHeadTitle = "业绩统计",
			RangeStart = rangeStart,
			RangeEnd = rangeEnd
		};
		model = await _reportModelFactory.PrepareSalesReportListPreModelAsync(model);
		return Json(model);
	}

	[HttpGet("list")]
	public async Task<IActionResult> GetList(int salesId = 0, string rangeStart = "", string rangeEnd = "", string searchText = "",
		int page = 1, int pageSize = 0) {
		var rangeTuple = CommonHelper.ConvertToUtcRangeWithDefault(rangeStart, rangeEnd);
		var startDate = rangeTuple.rangeStartDateUtc;
		var endDate = rangeTuple.rangeEndDateUtc;

		// A sales ID outside the subordinate set is ignored and the whole set is kept; an ID
		// inside the set replaces it with just that user.
		var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo);
		if (salesId > 0 && userinfoIds.Contains(salesId)) {
			userinfoIds = [salesId];
		}

		// The date range is carried on the model, not in the user query, so it cannot change which
		// users are paged; only the factory receives it.
		var model = new SalesReportPagedListModel {
			Page = page,
			PageSize = pageSize,
			StartDate = startDate,
			EndDate = endDate,
		};
		var users = await _userinfoService.GetPagedListAsync(
			pageIndex: model.PageIndex,
			pageSize: model.PageSize,
			searchText: searchText,
			userinfoIds: userinfoIds);

		// The full userinfoIds set is passed alongside the page of users, so the factory sees the
		// whole filtered set and not only this page.
		model = await _reportModelFactory.PrepareSalesReportPagedListModelAsync(model, userinfoIds, users);
		return Json(model);
	}
	#endregion

}
