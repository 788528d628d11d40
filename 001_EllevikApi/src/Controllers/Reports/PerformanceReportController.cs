/*
 * Serves the completed-contract detail report: a setup endpoint with a default date range, a paged
 * list, and an Excel export. List and export filter the same way. The requested range becomes UTC
 * finish-date bounds, the caller's subordinate user IDs limit which contracts are visible, an
 * optional sales ID narrows that set, and only Completed contracts are fetched, newest finish date
 * first. The report model factory then shapes the rows, and for export it also writes the workbook
 * whose file name is joined to the current store URL.
 */
using Ellevik.Api.Models.Reports;
using Ellevik.Api.Factories.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Services.Account;
using Ellevik.Services.Contracts;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Data;
using Ellevik.Api.Framework.Controllers;

namespace Ellevik.Api.Controllers.Reports;

/// <summary>
/// 绩效报表控制器
/// </summary>
[Route("api/reports/performancereport")]
public class PerformanceReportController : BaseAuthorizeController {

	private readonly IContractService _contractService;
	private readonly IDeptService _deptService;
	private readonly IReportModelFactory _reportModelFactory;

	public PerformanceReportController(IContractService contractService,
		IDeptService deptService,
		IReportModelFactory reportModelFactory) {
		_contractService = contractService;
		_deptService = deptService;
		_reportModelFactory = reportModelFactory;
	}

	#region 列表
	[HttpGet("listpre")]
	public async Task<IActionResult> GetListPre() {
		// Both bounds are passed as empty strings, so the initial filter shown to the client is
		// whatever range the helper produces for blank input.
		var rangeTuple = CommonHelper.ConvertToUtcRangeWithDefault("", "");
		var rangeStart = rangeTuple.rangeStartDateUtc;
		var rangeEnd = rangeTuple.rangeEndDateUtc;

		var model = new PerformanceReportListPreModel() {
			PanelHeadTitle = "业绩明细统计",
			RangeStart = rangeStart,
			RangeEnd = rangeEnd
		};
		model = await _reportModelFactory.PreparePerformanceReportListPreModelAsync(model, false);
		return Json(model);
	}

	[HttpGet("list")]
	public async Task<IActionResult> GetList(int salesId = 0, string rangeStart = "", string rangeEnd = "", string searchText = "",
		int page = 1, int pageSize = 0) {
		var rangeTuple = CommonHelper.ConvertToUtcRangeWithDefault(rangeStart, rangeEnd);
		var finishStartDateUtc = rangeTuple.rangeStartDateUtc;
		var finishEndDateUtc = rangeTuple.rangeEndDateUtc;

		// A sales ID only narrows the caller's subordinate set when it belongs to it. For example,
		// subordinates [3, 5, 8] with salesId 5 give [5], while salesId 9 or 0 keeps all three.
		var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo);
		if (salesId > 0 && userinfoIds.Contains(salesId)) {
			userinfoIds = [salesId];
		}

		var model = new PerformanceReportPagedListModel {
			Page = page,
			PageSize = pageSize,
		};
		// Only Completed contracts are counted, and the UTC range is applied to their finish date.
		var states = new int[] { (int)ContractStatus.Completed };
		// The page index is read from the model rather than from the raw page argument, so the
		// model's own mapping of Page decides which slice is returned.
		var items = await _contractService.GetPagedListAsync(
			userinfoIds: userinfoIds,
			contractStatusIds: states,
			searchText: searchText,
			finishStartDateUtc: finishStartDateUtc,
			finishEndDateUtc: finishEndDateUtc,
			pageIndex: model.PageIndex,
			pageSize: model.PageSize,
			sortType: SortType.FinishDateDesc);

		// The list passes false here, while the export path passes true to the same factory
		// method.
		model = await _reportModelFactory.PreparePerformanceReportPagedListModelAsync(model, items, false);
		return Json(model);
	}
	#endregion

	#region 导出
	[HttpGet("export")]
	public async Task<IActionResult> Export(int salesId = 0, string rangeStart = "", string rangeEnd = "", string searchText = "") {
		var rangeTuple = CommonHelper.ConvertToUtcRangeWithDefault(rangeStart, rangeEnd);
		var finishStartDateUtc = rangeTuple.rangeStartDateUtc;
		var finishEndDateUtc = rangeTuple.rangeEndDateUtc;

		var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo);
		if (salesId > 0 && userinfoIds.Contains(salesId)) {
			userinfoIds = [salesId];
		}

		// With int.MaxValue as the page size, every matching contract is fetched in one page, so
		// the export is not cut to a screen page.
		var model = new PerformanceReportPagedListModel {
			PageSize = int.MaxValue
		};
		var states = new int[] { (int)ContractStatus.Completed };
		var items = await _contractService.GetPagedListAsync(
			userinfoIds: userinfoIds,
			contractStatusIds: states,
			searchText: searchText,
			finishStartDateUtc: finishStartDateUtc,
			finishEndDateUtc: finishEndDateUtc,
			pageIndex: model.PageIndex,
			pageSize: model.PageSize,
			sortType: SortType.FinishDateDesc);

		model = await _reportModelFactory.PreparePerformanceReportPagedListModelAsync(model, items, true);

		// The returned file name is appended directly to the store URL, with no separator added
		// between them.
		var fileName = await _reportModelFactory.ExportPerformanceReportToExcelAsync(model);
		var fileUrl = CurrentStore.Url + fileName;
		return Json(fileUrl);
	}
	#endregion
}
