/*
 * Serves the freight-forwarder settlement endpoints: a yearly or monthly summary of freight and
 * telex-release totals per forwarder, a per-forwarder detail view built by the report factory, a
 * read-only preview of a payment application, and the step that locks the selected shipments and
 * starts the approval workflow. GetWorkflow and LockWorkflow run the same validation chain on the
 * comma-separated shipment ids. The forwarder must exist, none of its completed shipments may
 * already be in WorkflowSubmit, and at least one selected id must belong to it. Only LockWorkflow
 * writes data. It takes as strings the applyMoney and applyInlandMoney figures that the preview
 * returns, and recomputes the totals itself for the workflow description.
 */
using Ellevik.Api.Factories;
using Ellevik.Api.Factories.Reports;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Domain.Workflows;
using Ellevik.Services.Common;
using Ellevik.Services.Shipments;
using Ellevik.Services.Workflows;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Reports
{
    [Route("api/reports/freightreport")]
    public class FreightReportController : BaseAuthorizeController
    {  
        /// <summary>
        /// Injected services and factories, each assigned once in the constructor and only read
        /// afterwards.
        /// </summary>
        private readonly ICurrencyService _currencyService;
        private readonly IFreightForwarderService _freightForwarderService;
        private readonly ILogisticsService _logisticsService;
        private readonly ILogisticsFreightForwarderMappingService _logisticsFreightForwarderMappingService;
        private readonly IWorkflowService _workflowService;
        private readonly IReportModelFactory _reportModelFactory;
        private readonly IWorkflowApprovalFactory _workflowApprovalFactory;

        public FreightReportController(ICurrencyService currencyService,
            IFreightForwarderService freightForwarderService,
            ILogisticsService logisticsService,
            ILogisticsFreightForwarderMappingService logisticsFreightForwarderMappingService,
            IWorkflowService workflowService,
            IReportModelFactory reportModelFactory,
            IWorkflowApprovalFactory workflowApprovalFactory)
        {
            _currencyService = currencyService;
            _freightForwarderService = freightForwarderService;
            _logisticsService = logisticsService;
            _logisticsFreightForwarderMappingService = logisticsFreightForwarderMappingService;
            _workflowService = workflowService;
            _reportModelFactory = reportModelFactory;
            _workflowApprovalFactory = workflowApprovalFactory;
        }

        /// <summary>
        /// 根据年份和月份查询已结算的货运贷列表。（结账后才能查询）
        /// </summary>
        /// <param name="year">已结算的年份</param>
        /// <param name="month">已结算的月份，如果该值等于0，则返回当前年份的已结算列表</param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(int year, int month)
        {
            var title = "";
            DateTime startDate, endDate;
            // A month of 0 switches to a whole-year range beginning January 1; otherwise the range
            // begins on the first of the given month. new DateTime throws
            // ArgumentOutOfRangeException for a month above 12 or a year outside 1 to 9999, so
            // such input fails before any query runs.
            if (month == 0)
            {
                title = year.ToString() + "年度";

                startDate = new DateTime(year, 1, 1);
                endDate = new DateTime(year, 12, 31).LastDayOfMonth();
            }
            else
            {
                title = year.ToString() + "年" + month.ToString() + "月份";

                startDate = new DateTime(year, month, 1);
                endDate = startDate.LastDayOfMonth();
            }
            // Inactive forwarders are included, so every forwarder gets a row; one with no
            // matching mappings sums to zero.
            var freightForwarderList = await _freightForwarderService.GetListAsync(onlyActive: false);//所有货代公司
            // Completed shipments in the date range; their ids select the forwarder mappings
            // loaded next.
            var logisticsList = (await _logisticsService.GetCompletedListAsync(startDate, endDate, 0)).ToList();
            var pList = await _logisticsFreightForwarderMappingService.GetListAsync(0, logisticsList.Select(l => l.Id).ToArray(), false);
                
            // Materialised as a List so FindAll can be applied repeatedly per forwarder below.
            var logisticsFreightForwarderList = pList.ToList();
           
            var modelResult = new
            {
                title = title,
                year = year,
                month = month,
                data = freightForwarderList.Select(ff => new
                {
                    freightForwarderId = ff.Id,
                    freightForwarderName = ff.Name,
                    freight = logisticsFreightForwarderList.FindAll(l => l.FreightForwarderId == ff.Id).Sum(l => l.Freight).MoneyToString(currencyCode: "$"),
                    telexRelease = logisticsFreightForwarderList.FindAll(l => l.FreightForwarderId == ff.Id).Sum(l => l.TelexRelease).MoneyToString(currencyCode: "¥")
                }),
                totalFreight = logisticsFreightForwarderList.Sum(l => l.Freight).MoneyToString(currencyCode: "$"),
                totalTelexRelease = logisticsFreightForwarderList.Sum(l => l.TelexRelease).MoneyToString(currencyCode: "¥")
            };

            return Json(modelResult);
        }

        /// <summary>
        /// 查询货代详情
        /// </summary>
        /// <param name="freightForwarderId">货代公司Id</param>
        /// <param name="year">统计年份（必须）</param>
        /// <param name="month">统计月份，如果为零则忽略</param>
        /// <param name="status">付款申请状态：0：未申请；10：未审核；20：审核中；30：审核失败；40：审核结束</param>
        /// <returns></returns>
        [HttpGet("detail")]
        public async Task<IActionResult> GetDetail(int freightForwarderId, int year, int month, int status = 0)
        {
            // The forwarder is checked before the year, so an unknown id returns NotFound even
            // when the year is also invalid.
            var freightForwarder = await _freightForwarderService.GetEntityByIdAsync(freightForwarderId);
            if (freightForwarder == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            if (year <= 0)
            {
                return await ErrorAsync(ResponseCode.BadRequest, "请选择统计年份");
            }
            // month 0 and the status filter are passed unchanged; the factory decides how they
            // narrow the detail.
            var modelResult = await _reportModelFactory.PrepareFreightForwarderStatsDetailAsync(freightForwarder, year, month, status);
            return Json(modelResult);
        }
        /// <summary>
        /// 货代公司支付申请，确认当前选择结果，生成“申请付款”工作流提示（非实际审批）
        /// </summary>
        /// <param name="freightForwarderId">货代公司</param>
        /// <param name="year">统计年份</param>
        /// <param name="month">统计月份，如果为零则忽略</param>
        /// <param name="selectedIds">选择的货运贷Id列表，多个以逗号分隔，如：1001,1002,1003</param>
        /// <returns></returns>
        [HttpGet("workflow")]
        public async Task<IActionResult> GetWorkflow(int freightForwarderId, int year, int month, string selectedIds)
        {
            // A null or empty id list is rejected before any lookup.
            if (string.IsNullOrEmpty(selectedIds))
            {
                return Error(ResponseCode.BadRequest, "请选择需要结算的合同货运信息");
            }
            // Any non-numeric or blank entry, as in "1001,,1002", makes int.Parse throw a
            // FormatException rather than return an error response.
            var logisticsIds = Array.ConvertAll(selectedIds.Split(','), int.Parse);
            var freightForwarder = await _freightForwarderService.GetEntityByIdAsync(freightForwarderId);
            if (freightForwarder == null)
            {
                return await ErrorAsync(ResponseCode.NotFound, "");
            }
            // All completed shipments of this forwarder are loaded with null date bounds, so the
            // pending check sees them regardless of year or month.
            var logisticsList = (await _logisticsService.GetCompletedListAsync(null, null, freightForwarder!.Id)).ToList();
            // A single shipment in WorkflowSubmit blocks the request, keeping at most one payment
            // application in approval per forwarder.
            if (logisticsList.FindAll(l => l.LogisticsClearingStatus == LogisticsClearingStatus.WorkflowSubmit).Count > 0)
            {
                return Error(ResponseCode.Conflict, "该货代公司的付款申请正在审核，无法发起新的申请");
            }
            // Ids that are not among this forwarder's completed shipments are dropped silently;
            // "1001,9999" with 9999 belonging elsewhere leaves only 1001.
            logisticsList = logisticsList.FindAll(l => logisticsIds.Contains(l.Id));
            if (logisticsList.Count == 0)
            {
                return Error(ResponseCode.Conflict, "货运信息不存在或已结算");
            }
            var freightForwarderMappingList = await _logisticsFreightForwarderMappingService.GetListAsync(freightForwarderId,
                logisticsList.Select(l => l.Id).ToArray(), true);
            var logisticsFreightForwarderMappingList = freightForwarderMappingList.ToList();

            if (!logisticsFreightForwarderMappingList.Any())
            {
                return Error(ResponseCode.BadRequest, "请选择需要结算的合同货运信息");
            }
            var totalInland = logisticsFreightForwarderMappingList.Sum(l => l.Inland);//内陆费合计
            var totalFreight = logisticsFreightForwarderMappingList.Sum(l => l.Freight);//海运费合计
            var totalPremium = logisticsFreightForwarderMappingList.Sum(l => l.Premium);//保险保费合计

            // The inland currency comes from the first mapping alone; the Any check above
            // guarantees there is one.
            var currencyIdOfInland = logisticsFreightForwarderMappingList.FirstOrDefault()!.CurrencyIdOfInland;

            // The three totals are added across currencies only to test for something payable.
            // Freight 100, premium 20 and inland 0 sum to 120 and pass, while all zeros are
            // rejected.
            if (totalFreight + totalPremium + totalInland <= 0.0M)
            {
                return Error(ResponseCode.BadRequest, "当前运费保险内陆费合计等于零，无需支付");
            }
            // The approval workflow is looked up by the enum value cast to its id.
            var workflow = await _workflowService.GetEntityByIdAsync((int)WorkflowType.运费支付申请单);
            if (workflow == null)
            {
                return Error(ResponseCode.NotFound, "运费支付申请流程不存在或已关闭");
            }
            var workflowMode = await _workflowApprovalFactory.PrepareWorkflowApprovalModelAsync(null, workflow);
            workflowMode.EntityId = freightForwarderId;
            workflowMode.Title = string.Format("贷代公司：{0}结算申请", freightForwarder.Name);
            // Builds the HTML preview text shown to the user, with inland fees formatted in their
            // own currency code.
            string info = string.Format("<p>贷代公司：{0}</p>", freightForwarder.Name);
            info += string.Format("<p>海运费小计：{0}</p>", totalFreight.MoneyToString(showTag: true));
            info += string.Format("<p>保险小计：{0}</p>", totalPremium.MoneyToString(showTag: true));
            info += "<p>---------------------------------------------------------------------------------------------------------------</p>";
            info += string.Format("<p>海运费保费合计：{0}</p>", (totalFreight + totalPremium).MoneyToString(showTag: true));
            info += string.Format("<p>内陆费合计：{0}</p>", totalInland.MoneyToString(showTag: true,
                currencyCode: await _currencyService.GetCurrencyByIdAsync(currencyIdOfInland).GetAsync(m => m.CurrencyCode)));
            // applyMoney is freight plus premium and is always labelled "$"; with freight 100,
            // premium 20 and inland 30 the response carries 120 and 30.
            var resultObj = new
            {
                infosHtml = info,
                applyMoney = totalFreight + totalPremium,
                freightForwarderMoneyCode = "$",
                applyInlandMoney = totalInland,
                inlandMoneyCode = await _currencyService.GetCurrencyByIdAsync(currencyIdOfInland).GetAsync(m => m.CurrencyCode)
            };
            return Json(resultObj);
        }
        /// <summary>
        /// 申请支付流程锁单。（确认最终结算金额、状态改变、加入工作流）
        /// </summary>
        /// <param name="freightForwarderId">货代公司</param>
        /// <param name="year">统计年份</param>
        /// <param name="month">统计月份，如果为零则忽略</param>
        /// <param name="applyMoney">申请支付的保险与保费</param>
        /// <param name="applyInlandMoney">申请支付的内陆费</param>
        /// <param name="selectedIds">选择的货运贷Id列表，多个以逗号分隔，如：1001,1002,1003</param>
        /// <returns></returns>
        [HttpGet("lockworkflow")]
        public async Task<IActionResult> LockWorkflow(int freightForwarderId, int year, int month,
            string applyMoney, string applyInlandMoney, string selectedIds)
        {
            if (string.IsNullOrEmpty(selectedIds))
            {
                return Error(ResponseCode.BadRequest, "请选择需要结算的合同货运信息");
            }
            // Both amounts arrive as strings and must parse as decimals before anything is loaded.
            if (!decimal.TryParse(applyMoney, out decimal payableMoney))
            {
                return Error(ResponseCode.BadRequest, "金额格式不正确，必须是数字");
            }
            if (!decimal.TryParse(applyInlandMoney, out decimal payableInlandMoney))
            {
                return Error(ResponseCode.BadRequest, "金额格式不正确，必须是数字");
            }
            // Zero is accepted; only negative amounts are refused.
            if (payableMoney < 0.0M || payableInlandMoney < 0.0M)
            {
                return Error(ResponseCode.BadRequest, "付款金额不能小于零");
            }
            var logisticsIds = Array.ConvertAll(selectedIds.Split(','), int.Parse);
            var freightForwarder = await _freightForwarderService.GetEntityByIdAsync(freightForwarderId);
            if (freightForwarder == null)
            {
                return Error(ResponseCode.NotFound, "货代公司不存在或已删除");
            }
            // The same checks as in GetWorkflow are repeated, because shipment states can change
            // between the preview and this call.
            var pList = await _logisticsService.GetCompletedListAsync(null, null, freightForwarder.Id);
            var logisticsList = pList.ToList();
            if (logisticsList.FindAll(l => l.LogisticsClearingStatus == LogisticsClearingStatus.WorkflowSubmit).Count > 0)
            {
                return Error(ResponseCode.Conflict, "该货代公司的付款申请正在审核，无法发起新的申请");
            }
            logisticsList = logisticsList.FindAll(l => logisticsIds.Contains(l.Id));
            if (logisticsList.Count == 0)
            {
                return Error(ResponseCode.Conflict, "货运信息不存在或已结算");
            }
            var freightForwarderMappingList = await _logisticsFreightForwarderMappingService.GetListAsync(freightForwarderId,
                logisticsList.Select(l => l.Id).ToArray(), true);
            var logisticsFreightForwarderMappingList = freightForwarderMappingList.ToList();
            //检查总额
            var totalInland = logisticsFreightForwarderMappingList.Sum(l => l.Inland);//内陆费合计
            var totalFreight = logisticsFreightForwarderMappingList.Sum(l => l.Freight);//海运费合计
            var totalPremium = logisticsFreightForwarderMappingList.Sum(l => l.Premium);//保险保费合计

            // Falls back to USD when there are no mappings; unlike GetWorkflow there is no
            // empty-list check here, so totals can all be zero.
            var currencyIdOfInland = logisticsFreightForwarderMappingList.FirstOrDefault()?.CurrencyIdOfInland ?? (int)Ellevik.Core.Domain.Common.CurrencyType.USD;
            // Each selected shipment is reloaded by id, and only those in WorkflowAllow move to
            // WorkflowSubmit; others keep their status. Once saved, the pending check in both
            // endpoints rejects further applications for this forwarder.
            foreach (var l in logisticsList)
            {
                var logistics = await _logisticsService.GetEntityByIdAsync(l.Id);
                if (logistics.LogisticsClearingStatus == LogisticsClearingStatus.WorkflowAllow)
                {
                    //标定为审批支付
                    logistics.LogisticsClearingStatus = LogisticsClearingStatus.WorkflowSubmit;
                    await _logisticsService.UpdateAsync(logistics);
                }
            }
            //流程id
            var workflowId = (int)WorkflowType.运费支付申请单;
            //流程标题
            string title = string.Format("贷代公司：{0}，{1}年{2}运费结算申请", freightForwarder.Name, year, month > 0 ? (month.ToString() + "月份") : "");
            //流程描述
            string info = string.Format("<p>贷代公司：{0}</p>", freightForwarder.Name);
            info += string.Format("<p>海运费小计：{0}</p>", totalFreight.MoneyToString(showTag: true));
            info += string.Format("<p>保险小计：{0}</p>", totalPremium.MoneyToString(showTag: true));
            info += string.Format("<p>海运费保费合计：{0}</p>", (totalFreight + totalPremium).MoneyToString(showTag: true));
            info += string.Format("<p>内陆费合计：{0}</p>", totalInland.MoneyToString(showTag: true,
                currencyCode: await _currencyService.GetCurrencyByIdAsync(currencyIdOfInland).GetAsync(m => m.CurrencyCode)));
            info += "<p>---------------------------------------------------------------------------------------------------------------</p>";
            info += string.Format("<p>申付海运费保费：{0}</p>", (payableMoney + totalPremium).MoneyToString(showTag: true));
            info += string.Format("<p>申付内陆费：{0}</p>", (payableInlandMoney).MoneyToString(showTag: true,
                 currencyCode: await _currencyService.GetCurrencyByIdAsync(currencyIdOfInland).GetAsync(m => m.CurrencyCode)));
            //URL
            var url = string.Format("/pages/report/freight/detail/{0}?year={1}&month={2}&status=20", freightForwarderId, year, month);


            // Starts the approval as the current user, with the forwarder id as the workflow's
            // entity id.
            await _workflowApprovalFactory.ApprovalWorkflowAsync(CurrentUserinfo!.Id, workflowId,
                title, info, freightForwarderId, url);
            return Success();
        }
    }
}
