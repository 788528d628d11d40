/*
 * Fills Excel templates with receivable report figures and builds the models behind the
 * per-customer receivable table. The summary export writes a ReceivableReportDetailModel into
 * fixed cells of a template, saves a timestamped copy in the temp folder and returns its web path.
 * The customer report runs in three steps. The pre-model method defines the column headers and the
 * salesperson select list. The paged-list method turns each customer on the page into a dictionary
 * row keyed by those header fields. The customer export asks the pre-model method for its Excel
 * headers and writes the model's rows under them.
 */
using System.Data;
using System.Linq.Expressions;
using System.Runtime.ConstrainedExecution;
using AutoMapper;
using FluentValidation;
using Ellevik.Api.Framework.Extensions;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Api.Framework.Models;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Ellevik.Api.Factories.Reports
{
    /// <summary>
    /// 报表对象模型工厂
    /// </summary>
    public partial class ReportModelFactory : IReportModelFactory
    {
        #region Methods

        /// <summary>
        /// 导出应收统计表到Excel
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual async Task<string> ExportReceivableReportToExcelAsync(ReceivableReportDetailModel model)
        {
            // The name carries year, month, day, hours, minutes, seconds and hundredths; an
            // existing file with the same name is removed before saving.
            var fileName = $"应收统计报表_{DateTime.Now.ToString("yyMMddHHmmssff")}.xlsx";
            // The template must already have the layout that the fixed row and column numbers
            // below assume; the cell addresses are hard-coded against it.
            var filePath = CommonHelper.DefaultFileProvider.MapPath("~/uploadfile/template/receivablereport.xlsx");
            // The output goes to the temp folder under the generated name, so each call leaves a
            // new file there and the template is only read.
            var newFilePath = CommonHelper.DefaultFileProvider.MapPath("~/uploadfile/temp/" + fileName);
            if (File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
            }
            var n_a = await _localizationService.GetResourceAsync("common.exportExcel.None");
            // The package is opened from the template, but only SaveAs to the new path writes
            // anything, so the template file itself stays unchanged.
            using (ExcelPackage package = new ExcelPackage(new FileInfo(filePath)))
            {
                // Only the first worksheet of the template is filled.
                var sheet = package.Workbook.Worksheets[0];

                // SalesId 0 means no salesperson filter and leaves the title suffix empty.
                // Otherwise the suffix is "-" plus the user's real name, and the null-conditional
                // lambda yields a bare "-" when no user is found.
                var strSalesName = model.SalesId == 0 ? "" : "-" + await _userinfoService.GetUserinfoByIdAsync(model.SalesId).GetAsync(m => m?.Realname);
                sheet.Cells[1, 1].Value = $"应收统计报表（{model.Year}年{model.Month}月{strSalesName}）";

                // Rows 3, 4 and 5 take the Store_dq, Store_lx and Store_ml summaries and row 6 the
                // AllStore totals. Columns 2 to 7 hold, in order, opening balance, shipped amount,
                // received amount, receivable freight, settled difference and ending balance.
                sheet.Cells[3, 2].Value = model.Store_dq.BeginingReceivableSum;//期初余额
                sheet.Cells[3, 3].Value = model.Store_dq.ShippedContractTotalMoneySum;//发货金额
                sheet.Cells[3, 4].Value = model.Store_dq.ReceivedAmountSum;//已收金额
                sheet.Cells[3, 5].Value = model.Store_dq.ReceivableFreightSum;//应收运费
                sheet.Cells[3, 6].Value = model.Store_dq.CompleteDifferenceSum;//结清差额
                sheet.Cells[3, 7].Value = model.Store_dq.EndingReceivableSum;//余额

                sheet.Cells[4, 2].Value = model.Store_lx.BeginingReceivableSum;//期初余额
                sheet.Cells[4, 3].Value = model.Store_lx.ShippedContractTotalMoneySum;//发货金额
                sheet.Cells[4, 4].Value = model.Store_lx.ReceivedAmountSum;//已收金额
                sheet.Cells[4, 5].Value = model.Store_lx.ReceivableFreightSum;//应收运费
                sheet.Cells[4, 6].Value = model.Store_lx.CompleteDifferenceSum;//结清差额
                sheet.Cells[4, 7].Value = model.Store_lx.EndingReceivableSum;//余额

                sheet.Cells[5, 2].Value = model.Store_ml.BeginingReceivableSum;//期初余额
                sheet.Cells[5, 3].Value = model.Store_ml.ShippedContractTotalMoneySum;//发货金额
                sheet.Cells[5, 4].Value = model.Store_ml.ReceivedAmountSum;//已收金额
                sheet.Cells[5, 5].Value = model.Store_ml.ReceivableFreightSum;//应收运费
                sheet.Cells[5, 6].Value = model.Store_ml.CompleteDifferenceSum;//结清差额
                sheet.Cells[5, 7].Value = model.Store_ml.EndingReceivableSum;//余额

                sheet.Cells[6, 2].Value = model.AllStore.BeginingReceivableSum;//期初余额
                sheet.Cells[6, 3].Value = model.AllStore.ShippedContractTotalMoneySum;//发货金额
                sheet.Cells[6, 4].Value = model.AllStore.ReceivedAmountSum;//已收金额
                sheet.Cells[6, 5].Value = model.AllStore.ReceivableFreightSum;//应收运费
                sheet.Cells[6, 6].Value = model.AllStore.CompleteDifferenceSum;//结清差额
                sheet.Cells[6, 7].Value = model.AllStore.EndingReceivableSum;//余额

                // The category block starts at row 9 and uses columns 3 to 7 for order quantity,
                // order amount, shipped quantity, shipped cost and shipped amount. Store_dq has
                // only the two external categories (rows 9 and 10) plus its total in row 11.
                sheet.Cells[9, 3].Value = model.Store_dq.OrderQuantityCategory.ExternalNewenergy;//预定数量-新能源（外销）
                sheet.Cells[9, 4].Value = model.Store_dq.OrderAmountCategory.ExternalNewenergy;//预定金额-新能源（外销）
                sheet.Cells[9, 5].Value = model.Store_dq.ShippedQuantityCategory.ExternalNewenergy;//发货数量-新能源（外销）
                sheet.Cells[9, 6].Value = model.Store_dq.ShippedCostCategory.ExternalNewenergy;//发货成本-新能源（外销）
                sheet.Cells[9, 7].Value = model.Store_dq.ShippedAmountCategory.ExternalNewenergy;//发货金额-新能源（外销）

                sheet.Cells[10, 3].Value = model.Store_dq.OrderQuantityCategory.ExternalLithiumBattery;//预定数量-锂电池（外销）
                sheet.Cells[10, 4].Value = model.Store_dq.OrderAmountCategory.ExternalLithiumBattery;//预定金额-锂电池（外销）
                sheet.Cells[10, 5].Value = model.Store_dq.ShippedQuantityCategory.ExternalLithiumBattery;//发货数量-锂电池（外销）
                sheet.Cells[10, 6].Value = model.Store_dq.ShippedCostCategory.ExternalLithiumBattery;//发货成本-锂电池（外销）
                sheet.Cells[10, 7].Value = model.Store_dq.ShippedAmountCategory.ExternalLithiumBattery;//发货金额-锂电池（外销）

                sheet.Cells[11, 3].Value = model.Store_dq.OrderQuantity;//预定数量（总数）
                sheet.Cells[11, 4].Value = model.Store_dq.OrderAmount;//预定金额（总数）
                sheet.Cells[11, 5].Value = model.Store_dq.ShippedQuantity;//发货数量（总数）
                sheet.Cells[11, 6].Value = model.Store_dq.ShippedCost;//发货成本（总数）
                sheet.Cells[11, 7].Value = model.Store_dq.ShippedAmount;//发货金额（总数）

                // Store_lx fills five rows, 12 to 16: carbon, domestic new energy, domestic
                // lithium, external new energy and external lithium. Its total is in row 17.
                sheet.Cells[12, 3].Value = model.Store_lx.OrderQuantityCategory.Carbattery;//预定数量-炭电池
                sheet.Cells[12, 4].Value = model.Store_lx.OrderAmountCategory.Carbattery;//预定金额-炭电池
                sheet.Cells[12, 5].Value = model.Store_lx.ShippedQuantityCategory.Carbattery;//发货数量-炭电池
                sheet.Cells[12, 6].Value = model.Store_lx.ShippedCostCategory.Carbattery;//发货成本-炭电池
                sheet.Cells[12, 7].Value = model.Store_lx.ShippedAmountCategory.Carbattery;//发货金额-炭电池


                // Within each store block the category rows must stay in the template's order;
                // moving a row here without changing the template puts figures under the wrong
                // label.
                sheet.Cells[13, 3].Value = model.Store_lx.OrderQuantityCategory.Newenergy;//预定数量-新能源（内销）
                sheet.Cells[13, 4].Value = model.Store_lx.OrderAmountCategory.Newenergy;//预定金额-新能源（内销）
                sheet.Cells[13, 5].Value = model.Store_lx.ShippedQuantityCategory.Newenergy;//发货数量-新能源（内销）
                sheet.Cells[13, 6].Value = model.Store_lx.ShippedCostCategory.Newenergy;//发货成本-新能源（内销）
                sheet.Cells[13, 7].Value = model.Store_lx.ShippedAmountCategory.Newenergy;//发货金额-新能源（内销）

                sheet.Cells[14, 3].Value = model.Store_lx.OrderQuantityCategory.Lithiumbattery;//预定数量-锂电池（内销）
                sheet.Cells[14, 4].Value = model.Store_lx.OrderAmountCategory.Lithiumbattery;//预定金额-锂电池（内销）
                sheet.Cells[14, 5].Value = model.Store_lx.ShippedQuantityCategory.Lithiumbattery;//发货数量-锂电池（内销）
                sheet.Cells[14, 6].Value = model.Store_lx.ShippedCostCategory.Lithiumbattery;//发货成本-锂电池（内销）
                sheet.Cells[14, 7].Value = model.Store_lx.ShippedAmountCategory.Lithiumbattery;//发货金额-锂电池（内销）

                sheet.Cells[15, 3].Value = model.Store_lx.OrderQuantityCategory.ExternalNewenergy;//预定数量-新能源（外销）
                sheet.Cells[15, 4].Value = model.Store_lx.OrderAmountCategory.ExternalNewenergy;//预定金额-新能源（外销）
                sheet.Cells[15, 5].Value = model.Store_lx.ShippedQuantityCategory.ExternalNewenergy;//发货数量-新能源（外销）
                sheet.Cells[15, 6].Value = model.Store_lx.ShippedCostCategory.ExternalNewenergy;//发货成本-新能源（外销）
                sheet.Cells[15, 7].Value = model.Store_lx.ShippedAmountCategory.ExternalNewenergy;//发货金额-新能源（外销）

                sheet.Cells[16, 3].Value = model.Store_lx.OrderQuantityCategory.ExternalLithiumBattery;//预定数量-锂电池（外销）
                sheet.Cells[16, 4].Value = model.Store_lx.OrderAmountCategory.ExternalLithiumBattery;//预定金额-锂电池（外销）
                sheet.Cells[16, 5].Value = model.Store_lx.ShippedQuantityCategory.ExternalLithiumBattery;//发货数量-锂电池（外销）
                sheet.Cells[16, 6].Value = model.Store_lx.ShippedCostCategory.ExternalLithiumBattery;//发货成本-锂电池（外销）
                sheet.Cells[16, 7].Value = model.Store_lx.ShippedAmountCategory.ExternalLithiumBattery;//发货金额-锂电池（外销）

                sheet.Cells[17, 3].Value = model.Store_lx.OrderQuantity;//预定数量（总数）
                sheet.Cells[17, 4].Value = model.Store_lx.OrderAmount;//预定金额（总数）
                sheet.Cells[17, 5].Value = model.Store_lx.ShippedQuantity;//发货数量（总数）
                sheet.Cells[17, 6].Value = model.Store_lx.ShippedCost;//发货成本（总数）
                sheet.Cells[17, 7].Value = model.Store_lx.ShippedAmount;//发货金额（总数）

                // Store_ml repeats the Store_lx layout six rows lower: categories in rows 18 to 22
                // and its total in row 23.
                sheet.Cells[18, 3].Value = model.Store_ml.OrderQuantityCategory.Carbattery;//预定数量-炭电池
                sheet.Cells[18, 4].Value = model.Store_ml.OrderAmountCategory.Carbattery;//预定金额-炭电池
                sheet.Cells[18, 5].Value = model.Store_ml.ShippedQuantityCategory.Carbattery;//发货数量-炭电池
                sheet.Cells[18, 6].Value = model.Store_ml.ShippedCostCategory.Carbattery;//发货成本-炭电池
                sheet.Cells[18, 7].Value = model.Store_ml.ShippedAmountCategory.Carbattery;//发货金额-炭电池


                sheet.Cells[19, 3].Value = model.Store_ml.OrderQuantityCategory.Newenergy;//预定数量-新能源（内销）
                sheet.Cells[19, 4].Value = model.Store_ml.OrderAmountCategory.Newenergy;//预定金额-新能源（内销）
                sheet.Cells[19, 5].Value = model.Store_ml.ShippedQuantityCategory.Newenergy;//发货数量-新能源（内销）
                sheet.Cells[19, 6].Value = model.Store_ml.ShippedCostCategory.Newenergy;//发货成本-新能源（内销）
                sheet.Cells[19, 7].Value = model.Store_ml.ShippedAmountCategory.Newenergy;//发货金额-新能源（内销）

                sheet.Cells[20, 3].Value = model.Store_ml.OrderQuantityCategory.Lithiumbattery;//预定数量-锂电池（内销）
                sheet.Cells[20, 4].Value = model.Store_ml.OrderAmountCategory.Lithiumbattery;//预定金额-锂电池（内销）
                sheet.Cells[20, 5].Value = model.Store_ml.ShippedQuantityCategory.Lithiumbattery;//发货数量-锂电池（内销）
                sheet.Cells[20, 6].Value = model.Store_ml.ShippedCostCategory.Lithiumbattery;//发货成本-锂电池（内销）
                sheet.Cells[20, 7].Value = model.Store_ml.ShippedAmountCategory.Lithiumbattery;//发货金额-锂电池（内销）

                sheet.Cells[21, 3].Value = model.Store_ml.OrderQuantityCategory.ExternalNewenergy;//预定数量-新能源（外销）
                sheet.Cells[21, 4].Value = model.Store_ml.OrderAmountCategory.ExternalNewenergy;//预定金额-新能源（外销）
                sheet.Cells[21, 5].Value = model.Store_ml.ShippedQuantityCategory.ExternalNewenergy;//发货数量-新能源（外销）
                sheet.Cells[21, 6].Value = model.Store_ml.ShippedCostCategory.ExternalNewenergy;//发货成本-新能源（外销）
                sheet.Cells[21, 7].Value = model.Store_ml.ShippedAmountCategory.ExternalNewenergy;//发货金额-新能源（外销）

                sheet.Cells[22, 3].Value = model.Store_ml.OrderQuantityCategory.ExternalLithiumBattery;//预定数量-锂电池（外销）
                sheet.Cells[22, 4].Value = model.Store_ml.OrderAmountCategory.ExternalLithiumBattery;//预定金额-锂电池（外销）
                sheet.Cells[22, 5].Value = model.Store_ml.ShippedQuantityCategory.ExternalLithiumBattery;//发货数量-锂电池（外销）
                sheet.Cells[22, 6].Value = model.Store_ml.ShippedCostCategory.ExternalLithiumBattery;//发货成本-锂电池（外销）
                sheet.Cells[22, 7].Value = model.Store_ml.ShippedAmountCategory.ExternalLithiumBattery;//发货金额-锂电池（外销）

                sheet.Cells[23, 3].Value = model.Store_ml.OrderQuantity;//预定数量（总数）
                sheet.Cells[23, 4].Value = model.Store_ml.OrderAmount;//预定金额（总数）
                sheet.Cells[23, 5].Value = model.Store_ml.ShippedQuantity;//发货数量（总数）
                sheet.Cells[23, 6].Value = model.Store_ml.ShippedCost;//发货成本（总数）
                sheet.Cells[23, 7].Value = model.Store_ml.ShippedAmount;//发货金额（总数）

                //合计
                sheet.Cells[24, 3].Value = model.AllStore.OrderQuantity;//预定数量（总数）
                // Only totals are written for the combined row 24; the category breakdown exists
                // per store only.
                sheet.Cells[24, 4].Value = model.AllStore.OrderAmount;//预定金额（总数）
                sheet.Cells[24, 5].Value = model.AllStore.ShippedQuantity;//发货数量（总数）
                sheet.Cells[24, 6].Value = model.AllStore.ShippedCost;//发货成本（总数）
                sheet.Cells[24, 7].Value = model.AllStore.ShippedAmount;//发货金额（总数）

                //币种到款统计
                sheet.Cells[27, 2].Value = model.ReceivedAmount_USD;
                // Row 27 holds received amounts per currency, with USD, CNY, EUR and MYR in
                // columns 2 to 5.
                sheet.Cells[27, 3].Value = model.ReceivedAmount_CNY;
                sheet.Cells[27, 4].Value = model.ReceivedAmount_EUR;
                sheet.Cells[27, 5].Value = model.ReceivedAmount_MYR;
                // Column 6 takes the overall ReceivedAmount next to the four per-currency values.
                sheet.Cells[27, 6].Value = model.ReceivedAmount;
                package.SaveAs(new FileInfo(newFilePath));
            }
            // The returned value is the web-relative path of the saved file, not the physical path
            // from MapPath.
            return $"/uploadfile/temp/{fileName}";
        }

        /// <summary>
        /// 准备客户应收统计报表预查询模型
        /// </summary>
        /// <param name="preModel"></param>
        /// <param name="forExcel">是否导出Excel的模型</param>
        /// <returns></returns>
        public virtual async Task<CustomerReceivableReportListPreModel> PrepareCustomerReceivableReportListPreModelAsync(CustomerReceivableReportListPreModel preModel, bool forExcel = false)
        {
            // The current user is passed to the department service to build the salesperson select
            // list.
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();

            // The order of headers is the column order of the exported sheet. Each Field must
            // equal a key of the row dictionaries built by
            // PrepareCustomerReceivableReportPagedListModelAsync; a field with no matching key
            // exports as the "none" text.
            List<TableOptionsModel> headerData = new List<TableOptionsModel>();
            headerData.Add(new TableOptionsModel { Field = "customerName", Header = "客户名称", FieldType = "text" });
            headerData.Add(new TableOptionsModel { Field = "realname", Header = "业务员", FieldType = "text" });
            // The currency column is added only for Excel, where it becomes the third column. The
            // paged model carries the currency once in CurrencyCode instead.
            if (forExcel)
            {
                headerData.Add(new TableOptionsModel { Field = "currencyCode", Header = "货币类型", FieldType = "text" });
            }
            // FieldType values such as "symbolmoney" and "number" do not change the Excel export,
            // which checks only for "boole".
            headerData.Add(new TableOptionsModel { Field = "beginingReceivable", Header = "期初余额", FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "shippedQuantity", Header = "发货数量", FieldType = "number" });
            headerData.Add(new TableOptionsModel { Field = "shippedContractTotalMoney", Header = "发货金额", FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "receivedAmount", Header = "到款金额", FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "receivableFreight", Header = "应收运费", FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "completedDifference", Header = "结清差额", FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "endingReceivable", Header = "期末余额", FieldType = "symbolmoney" });
            preModel.HeaderData = headerData;

            preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(currentUserinfo, true);

            return preModel;
        }

        /// <summary>
        /// 准备客户应收统计报表分页列表模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="customerPagedList">客户分页列表</param>
        /// <param name="storeId"></param>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        public virtual async Task<CustomerReceivableReportPagedListModel> PrepareCustomerReceivableReportPagedListModelAsync(CustomerReceivableReportPagedListModel model, IPagedList<Customer> customerPagedList, int storeId, int year, int month, int salesId)
        {
            // The year and month are turned into a date range by CommonHelper.GetDateTimeRange.
            var (startDate, endDate) = CommonHelper.GetDateTimeRange(year, month);
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();
            var contractList = (await _contractService.GetListForReportAsync(customerPagedList.Select(c => c.Id).ToArray(), startDate, endDate)).ToList();
            var customerIds = customerPagedList.Select(c => c.Id).ToArray();
            // Monthly records are fetched once for the store, year and month, restricted to the
            // customers on this page. Each row then looks its record up in memory instead of
            // querying per customer.
            var customerMonthlyRecordList = (await _customerMonthlyRecordService.GetListAsync(storeId, year, month, customerIds)).ToList();
            // These sums cover only the customers on the current page, not every customer matching
            // the filter.
            decimal beginingReceivableSum = 0;
            decimal endingReceivableSum = 0;

            // SelectAwait awaits each customer in page order, one after another. That sequential
            // order is what lets the lambda add to the captured sums without interleaving.
            model.DataSource = await customerPagedList.SelectAwait(async customer =>
            {
                // A customer without a monthly record gets a new CustomerMonthlyRecord, so its row
                // shows that object's default values. If there are several records, Find takes the
                // first.
                var customerMonthlyRecord = customerMonthlyRecordList.Find(cmr => cmr.CustomerId == customer.Id) ?? new CustomerMonthlyRecord { };
                // Ending balance = opening + shipped − received + freight + settled difference.
                // For example, 1000 + 500 − 300 + 20 + (−5) gives 1215.
                var endingReceivable = customerMonthlyRecord.BeginingReceivable + customerMonthlyRecord.ShippedContractTotalMoney - customerMonthlyRecord.ReceivedAmount + customerMonthlyRecord.ReceivableFreight + customerMonthlyRecord.CompleteDifference;

                // "gid" identifies the row but has no header, so it never reaches the Excel
                // export. "currencyCode" is the default currency on every row.
                var row = new Dictionary<string, object>
                 {
                     { "gid", customer.Gid.ToString("N") },
                     { "customerName", customer.CustomerName },
                     { "realname", await _userinfoService.GetUserinfoByIdAsync(customer.UserinfoId).GetAsync(m => m.Realname) },
                     { "beginingReceivable", customerMonthlyRecord.BeginingReceivable },
                     { "shippedQuantity", customerMonthlyRecord.ShippedQuantity },
                     { "shippedContractTotalMoney", customerMonthlyRecord.ShippedContractTotalMoney },
                     { "receivedAmount", customerMonthlyRecord.ReceivedAmount },
                     { "receivableFreight", customerMonthlyRecord.ReceivableFreight },
                     { "completedDifference", customerMonthlyRecord.CompleteDifference },
                     { "endingReceivable", endingReceivable },
                     { "currencyCode", defaultCurrency.CurrencyCode }
                 };
                // Only the opening and ending balances are totalled; the other columns get no page
                // sums.
                beginingReceivableSum += customerMonthlyRecord.BeginingReceivable;
                endingReceivableSum += endingReceivable;
                return row;
            }).ToListAsync();

            model.LoadPagedList(customerPagedList);
            model.BeginingReceivableSum = beginingReceivableSum;
            model.EndingReceivableSum = endingReceivableSum;
            // The page-level currency is the same default currency written into every row.
            model.CurrencyCode = defaultCurrency.CurrencyCode;

            return model;
        }

        /// <summary>
        /// 导出客户应收统计表到Excel
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public virtual async Task<string> ExportCustomerReceivableReportToExcelAsync(CustomerReceivableReportPagedListModel model)
        {
            // The headers are rebuilt with forExcel so the currency column is included. The rows
            // in model come from the paged-list method and use the same keys.
            var preModel = await PrepareCustomerReceivableReportListPreModelAsync(new CustomerReceivableReportListPreModel(), forExcel: true);
            var fileName = $"客户应收明细统计报表_{DateTime.Now.ToString("yyMMddHHmmssff")}.xlsx";
            // Count() on the header list gives the number of sheet columns used for the insert and
            // width steps below.
            var columnLength = preModel.HeaderData.Count();
            if (columnLength < 2)
            {
                // With fewer than two columns the method returns an empty string instead of a
                // path, so callers must treat "" as "no file".
                return "";
            }

            // The cast requires DataSource to be exactly a List<Dictionary<string, object>>; any
            // other type throws InvalidCastException here.
            var dataList = (List<Dictionary<string, object>>)model.DataSource;

            // This template has the title in row 1, headers in row 2 and the first data row in row
            // 3, with two columns already styled.
            var filePath = CommonHelper.DefaultFileProvider.MapPath("~/uploadfile/template/report.xlsx");
            var newFilePath = CommonHelper.DefaultFileProvider.MapPath("~/uploadfile/temp/" + fileName);
            if (File.Exists(newFilePath))//如果已经存在，删除
            {
                File.Delete(newFilePath);
            }
            var n_a = await _localizationService.GetResourceAsync("common.exportExcel.None");
            using (ExcelPackage package = new ExcelPackage(new FileInfo(filePath)))
            {
                var sheet = package.Workbook.Worksheets[0];

                if (columnLength > 2)//如果字段大于默认选项2
                {
                    // Columns are inserted before column 2, copying column 2's style, to reach
                    // columnLength columns. For example, 10 headers insert 8 columns.
                    sheet.InsertColumn(2, columnLength - 2, 2);
                }
                if (dataList.Count > 1)//如果返回数据大于默认的2条数据
                {
                    // Rows are inserted at row 3 with row 3's style copied, leaving one styled row
                    // per data row. For example, 5 data rows insert 4, so data fills rows 3 to 7.
                    sheet.InsertRow(3, dataList.Count - 1, 3);
                }
                // The column index is 1-based, as EPPlus cells are.
                var i = 1;
                foreach (var item in preModel.HeaderData)
                {
                    sheet.Cells[2, i].Value = item.Header;
                    i++;
                }

                var iRow = 3;
                foreach (var row in dataList)
                {
                    i = 1;
                    foreach (var item in preModel.HeaderData)
                    {
                        // A missing key, a null value or a value whose text is empty is written as
                        // the localized "none" text. Zero amounts keep their value, because "0" is
                        // not empty.
                        var value = row.TryGetValue(item.Field, out object v) && !string.IsNullOrEmpty(v?.ToString()) ? v : n_a;
                        // "boole" fields are shown as 是 or 否 by comparing the text
                        // case-insensitively with "true"; no header built above uses that type.
                        if (item.FieldType.Equals("boole"))
                        {
                            value = value.ToString().ToLower().Equals("true") ? "是" : "否";
                        }
                        sheet.Cells[iRow, i].Value = value;
                        // The row height is set inside the column loop, so it is assigned once per
                        // cell with the same value 24.
                        sheet.Row(iRow).Height = 24;
                        i++;
                    }
                    iRow++;
                }
                // The title goes into the first cell of row 1, above the headers.
                sheet.Cells[1, 1].Value = "客户应收统计报表";

                var minWidth = 6;
                var maxWidth = 50;
                if (columnLength < 5)//确定列宽
                {
                    // With fewer than five columns the minimum width spreads about 84 units across
                    // them by integer division: 3 columns give 28 and 4 give 21. Wider sheets keep
                    // the 6 to 50 range.
                    minWidth = 84 / columnLength;
                }
                // AutoFitColumns sizes each column to its content, bounded by minWidth and
                // maxWidth.
                sheet.Cells.AutoFitColumns(minWidth, maxWidth);

                package.SaveAs(new FileInfo(newFilePath));
            }
            // As in the summary export, the web-relative temp path is returned for download.
            return $"/uploadfile/temp/{fileName}";
        }
        #endregion
    }
}
