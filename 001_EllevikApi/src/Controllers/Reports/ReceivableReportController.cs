/*
 * Serves the receivable statistics report by year, month and salesperson: a setup endpoint, a
 * detail view, a recalculation endpoint and an Excel export. Each data endpoint first limits the
 * sales ID to the caller's subordinates. An outside ID falls back to 0, and a 0 falls back to the
 * only subordinate when there is just one. Refresh recalculates one overall statistic under store
 * ID 0 and then one per store, reusing an existing record's ID when one is found. The detail view
 * and the export both read what the factory assembles for the same year, month and sales ID.
 */
using Ellevik.Api.Factories.Reports;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Reports;
using Ellevik.Core.Domain.Stores;
using Ellevik.Services.Account;
using Ellevik.Services.Reports;
using Ellevik.Services.Stores;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Reports;

/// <summary>
/// 业绩应收统计报表控制器
/// </summary>
[Route("api/reports/receivablereport")]
public class ReceivableReportController : BaseAuthorizeController {
	private readonly IReportService _reportService;
	private readonly IDeptService _deptService;
	private readonly IStoreService _storeService;
	private readonly IReceivableStatService _receivableStatService;
	private readonly IReportModelFactory _reportModelFactory;

	public ReceivableReportController(IReportService reportService,
		IDeptService deptService,
		IStoreService storeService,
		IReceivableStatService receivableStatService,
		IReportModelFactory reportModelFactory) {
		_reportService = reportService;
		_deptService = deptService;
		_storeService = storeService;
		_receivableStatService = receivableStatService;
		_reportModelFactory = reportModelFactory;
	}

	#region 列表
	[HttpGet("listpre")]
	public async Task<IActionResult> GetListPre(int year = 0) {

		if (year == 0) {
			year = DateTime.Now.Year;
		}

		var model = new ReceivableReportListPreModel();
		model = await _reportModelFactory.PrepareReceivableReportListPreModelAsync(model);
		return Json(model);
	}

	/// <summary>
	/// 获取列表
	/// </summary>
	/// <param name="year">时间-年。为0默认最新</param>
	/// <param name="month">时间-月。为0默认最新-当前月</param>
	/// <returns></returns>
	[HttpGet("list")]
	public async Task<IActionResult> GetList(int year = 0, int month = 0, int salesId = 0) {
		// 得到当前的部门所在的所有从属部门编号
		var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo);

		// An ID outside the caller's subordinates is reset to 0 rather than rejected. With a
		// single subordinate, that 0 then resolves to that user; for example, subordinates [7]
		// with salesId 9 end as salesId 7.
		if (salesId > 0 && !userinfoIds.Contains(salesId)) {
			salesId = 0;
		}
		if (salesId == 0 && userinfoIds.Length == 1) {
			salesId = userinfoIds.FirstOrDefault();
		}

		var model = new ReceivableReportDetailModel {
			Year = year,
			Month = month,
			SalesId = salesId,
		};
		model = await _reportModelFactory.PrepareReceivableReportDetailModelAsync(model);
		return Json(model);

	}

	/// <summary>
	/// 刷新
	/// </summary>
	/// <param name="year">时间-年。为0默认最新</param>
	/// <param name="month">时间-月。为0默认最新-当前月</param>
	/// <returns></returns>
	[HttpGet("refresh")]
	public async Task<IActionResult> Refresh(int year = 0, int month = 0, int salesId = 0) {

		// Month defaults to the current UTC month; a zero year is left as it is and so skips the
		// check below.
		if (month == 0) {
			month = DateTime.UtcNow.Month;
		}
		// The check applies only inside the current UTC year. For example, in a UTC March, the
		// current year with month 4 is refused, while any month of an earlier year passes.
		if (year == DateTime.UtcNow.Year) {
			if (month > DateTime.UtcNow.Month) {
				return Error((ResponseCode)500, "月份不能大于当前月");
			}
		}

		// 得到当前的部门所在的所有从属部门编号
		var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo);

		if (salesId > 0 && !userinfoIds.Contains(salesId)) {
			salesId = 0;
		}
		if (salesId == 0 && userinfoIds.Length == 1) {
			salesId = userinfoIds.FirstOrDefault();
		}

		// 总的
		var total = await _receivableStatService.GetReceivableStatAsync(0, year, month, salesId);
		await _reportService.CalculateReceivableStatAsync(total?.Id ?? 0, year, month, 0, salesId);

		// 各门店的
		IList<Store> stores = await _storeService.GetAllStoresAsync();
		// Each store is recalculated in turn with the same year, month and sales ID, and each
		// first looks up its own existing record.
		foreach (var store in stores) {
			var stat = await _receivableStatService.GetReceivableStatAsync(store.Id, year, month, salesId);
			await _reportService.CalculateReceivableStatAsync(stat?.Id ?? 0, year, month, store.Id, salesId);
		}

		return Success();
	}
	#endregion

	#region 导出
	[HttpGet("export")]
	public async Task<IActionResult> Export(int year = 0, int month = 0, int salesId = 0) {
		// Applies the same month default, current-year check and sales ID rules as Refresh before
		// the detail model is built.
		if (month == 0) {
			month = DateTime.UtcNow.Month;
		}
		if (year == DateTime.UtcNow.Year) {
			if (month > DateTime.UtcNow.Month) {
				return Error((ResponseCode)500, "月份不能大于当前月");
			}
		}

		// 得到当前的部门所在的所有从属部门编号
		var userinfoIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo);

		if (salesId > 0 && !userinfoIds.Contains(salesId)) {
			salesId = 0;
		}
		if (salesId == 0 && userinfoIds.Length == 1) {
			salesId = userinfoIds.FirstOrDefault();
		}

		//导出
		var model = new ReceivableReportDetailModel {
			Year = year,
			Month = month,
			SalesId = salesId,
		};
		model = await _reportModelFactory.PrepareReceivableReportDetailModelAsync(model);
		// The detail model is prepared first because the export writes from it. The returned file
		// name is appended to the store URL without a separator.
		var fileName = await _reportModelFactory.ExportReceivableReportToExcelAsync(model);
		var fileUrl = CurrentStore.Url + fileName;
		return Json(fileUrl);
	}
	#endregion

}
