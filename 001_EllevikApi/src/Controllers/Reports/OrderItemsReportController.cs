/*
 * Serves the order-line sales report as a pre-query model with a default date range, a paged list,
 * and an Excel export. The list and export endpoints share the same steps. Each converts the date
 * strings to a UTC range and limits salespeople to the current user's subordinates or one of them.
 * It then queries order products and shapes the rows through the report factory. Export differs in
 * fetching every row as one page, passing true to the factory, and returning the URL of the
 * written file.
 */
using Ellevik.Api.Factories.Reports;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Services.Account;
using Ellevik.Services.Orders;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Reports
{
    [Route("api/reports/orderitemsreport")]
    public class OrderItemsReportController : BaseAuthorizeController
    {
        private readonly IDeptService _deptService;
        private readonly IOrderProductService _orderProductService;
        private readonly IReportModelFactory _reportModelFactory;
        public OrderItemsReportController(IDeptService deptService,
            IOrderProductService orderProductService,
           IReportModelFactory reportModelFactory)
        {
            _deptService = deptService;
            _orderProductService = orderProductService;
            _reportModelFactory = reportModelFactory;
        }

        /// <summary>
        /// 下单明细统计
        /// </summary>
        /// <returns></returns>
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre()
        {
            // Empty strings leave the range entirely to the helper's defaults, which become the
            // initial RangeStart and RangeEnd.
            var (startDateUtc, endDateUtc) = CommonHelper.ConvertToUtcRangeWithDefault("","",true);

            var reportModel = new OrderItemsReportListPreModel
            {
                PanelHeadTitle = "下单明细统计",
                RangeStart = startDateUtc,
                RangeEnd = endDateUtc
            };

            reportModel = await _reportModelFactory.PrepareOrderItemsReportListPreModelAsync(reportModel);

            return Json(reportModel);
        }

        /// <summary>
        /// 下单明细统计
        /// </summary>
        /// <param name="storeId">门店Id，能经过权限检查的门店Id才可以查阅统计</param>
        /// <param name="salesId">业务员Id，0：非指定业务员，＞0：指定业务员（必须是下级业务员）</param>
        /// <param name="rangeStart">统计起始日期</param>
        /// <param name="rangeEnd">统计结束日期</param>
        /// <param name="page">页号</param>
        /// <param name="pageSize">每页记录数</param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(int storeId = 0, int salesId = 0,
            string rangeStart = "", string rangeEnd = "", string searchText = "",
          int page = 1, int pageSize = 0)
        {
            var (startDateUtc, endDateUtc) = CommonHelper.ConvertToUtcRangeWithDefault(rangeStart, rangeEnd, true);

            // The salespeople the current user may see; passing true is the same in list and
            // export.
            var subordinateSaleIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);

            // salesId 0 keeps the whole subordinate set; a positive id must be in that set and
            // then narrows the query to that one person, e.g. 12 becomes { 12 }.
            if (salesId > 0)
            {
                if (!subordinateSaleIds.Contains(salesId))
                {
                    return Error(ResponseCode.BadRequest, "业务员不存在或不是下级业务员");
                }
                subordinateSaleIds = new[] { salesId };
            }

            // PageIndex, passed to the query below, is read from this model after Page and
            // PageSize are set.
            var model = new OrderItemsReportPagedListModel
            {
                Page = page,
                PageSize = pageSize
            };

            // storeId is passed through as given, together with the date range, salespeople and
            // search text.
            var items= await _orderProductService.GetSalesListAsync(  storeId, startDateUtc, endDateUtc, subordinateSaleIds,
                model.PageIndex, model.PageSize, searchText: searchText);

            model = await _reportModelFactory.PrepareOrderItemsReportPagedListModelAsync(model, items);
             

            return Json(model);
        }


        /// <summary>
        /// 下单明细统计（导出EXCEL）
        /// </summary>
        /// <param name="storeId">门店Id，能经过权限检查的门店Id才可以查阅统计</param>
        /// <param name="salesId">业务员Id，0：非指定业务员，＞0：指定业务员（必须是下级业务员）</param>
        /// <param name="rangeStart">统计起始日期</param>
        /// <param name="rangeEnd">统计结束日期</param>
        /// <param name="searchText">搜索内容</param>
        /// <returns></returns>
        [HttpGet("export")]
        public async Task<IActionResult> Export(int storeId = 0, int salesId = 0,
            string rangeStart = "", string rangeEnd = "", string searchText = "")
        {
            var (startDateUtc, endDateUtc) = CommonHelper.ConvertToUtcRangeWithDefault(rangeStart, rangeEnd, true);

            var subordinateSaleIds = await _deptService.GetSubordinateUserinfoIdsAsync(CurrentUserinfo, true);

            if (salesId > 0)
            {
                if (!subordinateSaleIds.Contains(salesId))
                {
                    return Error(ResponseCode.BadRequest, "业务员不存在或不是下级业务员");
                }
                subordinateSaleIds = new[] { salesId };
            }
            var model = new OrderItemsReportPagedListModel();

            // Page 0 with int.MaxValue rows fetches all matching lines in one page for the export.
            var items = await _orderProductService.GetSalesListAsync(storeId, startDateUtc, endDateUtc, subordinateSaleIds,
                0, int.MaxValue, searchText: searchText);

            model = await _reportModelFactory.PrepareOrderItemsReportPagedListModelAsync(model, items,true);
            var fileName = await _reportModelFactory.ExportOrderItemsReportToExcelAsync(model);
            // The returned path is the current store's Url with the exported file name appended.
            var filePath = CurrentStore.Url + fileName;

            return Json(filePath);
        }
    }
}
