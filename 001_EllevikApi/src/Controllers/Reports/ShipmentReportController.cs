/*
 * Serves the shipped-product detail report for contracts: a setup endpoint with a default date
 * range, a paged list and an Excel export. List and export both convert the requested range to UTC
 * shipped-date bounds and limit rows to the caller's subordinates, optionally narrowed to one
 * sales ID. Both also pass the store ID through to the service and then let the report model
 * factory shape the rows. Export fetches every match in one page and prepares the model with the
 * flag set to true. It then writes the workbook and returns the file URL under the current store.
 */
using Ellevik.Api.Models.Reports;
using Ellevik.Api.Factories.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Services.Account;
using Ellevik.Services.Shipments;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Data;
using Ellevik.Api.Framework.Controllers;

namespace Ellevik.Api.Controllers.Reports;

/// <summary>
/// 合同产品出货控制器
/// </summary>
[Route("api/reports/shipmentreport")]
public class ShipmentReportController : BaseAuthorizeController {
	private readonly IDeptService _deptService;
	private readonly ILogisticsContainerProductService _logisticsContainerProductService;
	private readonly IReportModelFactory _reportModelFactory;

	public ShipmentReportController(IDeptService deptService,
		ILogisticsContainerProductService logisticsContainerProductService,
		IReportModelFactory reportModelFactory) {
		_deptService = deptService;
		_logisticsContainerProductService = logisticsContainerProductService;
		_reportModelFactory = reportModelFactory;
	}

	[HttpGet("listpre")]
	public async Task<IActionResult> GetListPre() {
		// Both bounds are passed as empty strings, so the initial filter comes from the helper's
		// result for blank input.
		var rangeTuple = CommonHelper.ConvertToUtcRangeWithDefault("", "");
		var rangeStart = rangeTuple.rangeStartDateUtc;
		var rangeEnd = rangeTuple.rangeEndDateUtc;

		var model = new ShipmentReportListPreModel() {
			PanelHeadTitle = "出货明细统计",
			RangeStart = rangeStart,
			RangeEnd = rangeEnd
		};
		model = await _reportModelFactory.PrepareShipmentReportListPreModelAsync(model, false);
		return Json(model);
	}

	#region 列表
	[HttpGet("list")]
	public async Task<IActionResult> GetList(int storeId = 0, int salesId = 0, string rangeStart = "", string rangeEnd = "", string searchText = "",
		int page = 1, int pageSize = 0) {

		var rangeTuple = CommonHelper.ConvertToUtcRangeWithDefault(rangeStart, rangeEnd);
		var shippedStartDateUtc = rangeTuple.rangeStartDateUtc;
		var shippedEndDateUtc = rangeTuple.rangeEndDateUtc;

		// salesId replaces the subordinate set only when it belongs to that set; otherwise every
		// subordinate stays in the filter.
		var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo);
		if (salesId > 0 && userinfoIds.Contains(salesId)) {
			userinfoIds = [salesId];
		}

		var model = new ShipmentReportPagedListModel {
			Page = page,
			PageSize = pageSize,
		};
		// storeId is passed to the service as received, including its default of 0.
		var items = await _logisticsContainerProductService.GetPagedListAsync(userinfoIds: userinfoIds,
			shippedStartDateUtc: shippedStartDateUtc,
			shippedEndDateUtc: shippedEndDateUtc,
			storeId: storeId,
			pageIndex: model.PageIndex,
			pageSize: model.PageSize);

		model = await _reportModelFactory.PrepareShipmentReportPagedListModelAsync(model, items, false);
		return Json(model);
	}
	#endregion

	#region 导出
	[HttpGet("export")]
	public async Task<IActionResult> Export(int storeId = 0, int salesId = 0, string rangeStart = "", string rangeEnd = "", string searchText = "") {

		var rangeTuple = CommonHelper.ConvertToUtcRangeWithDefault(rangeStart, rangeEnd);
		var shippedStartDateUtc = rangeTuple.rangeStartDateUtc;
		var shippedEndDateUtc = rangeTuple.rangeEndDateUtc;

		var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo);
		if (salesId > 0 && userinfoIds.Contains(salesId)) {
			userinfoIds = [salesId];
		}

		// The model keeps its defaults because paging is given to the service directly below
		// rather than read from the model.
		var model = new ShipmentReportPagedListModel { };
		// Page index 0 with int.MaxValue as the size requests every matching row in a single page.
		var items = await _logisticsContainerProductService.GetPagedListAsync(userinfoIds: userinfoIds,
			shippedStartDateUtc: shippedStartDateUtc,
			shippedEndDateUtc: shippedEndDateUtc,
			storeId: storeId,
			pageIndex: 0,
			pageSize: int.MaxValue);

		// The factory is called with true here and with false in GetList; that flag is the only
		// difference between the two calls.
		model = await _reportModelFactory.PrepareShipmentReportPagedListModelAsync(model, items, true);
		var fileName = await _reportModelFactory.ExportShipmentReportToExcelAsync(model);
		// The file name is appended directly to the store URL, with no separator added.
		var fileUrl = CurrentStore.Url + fileName;
		return Json(fileUrl);
	}
	#endregion
}
