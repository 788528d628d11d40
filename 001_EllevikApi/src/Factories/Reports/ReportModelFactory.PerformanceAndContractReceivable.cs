/*
 * Builds the row data and totals for two reports and exports one of them to Excel. The first is a
 * salesperson performance report and the second is a sales-contract receivable report. Each
 * paged-list method turns every contract into a dictionary keyed by the same Field names that the
 * header lists use, and adds extra keys only when forExcel is true. The amounts in a row stay in
 * the contract's currency. Totals are converted with contract.Rate and summed in locals that the
 * per-contract lambdas update as rows are produced. The export copies a template workbook, sizes
 * it to the header and row counts, and fills it cell by cell.
 */
using AutoMapper;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Utility;
using OfficeOpenXml;

namespace Ellevik.Api.Factories.Reports;

public partial class ReportModelFactory : IReportModelFactory
{
    /// <summary>
    /// 准备业务员业绩明细统计页面列表分页模型
    /// </summary>
    /// <param name="model">业务员业绩明细统计页面列表分页模型</param>
    /// <param name="contractPagedList">合同分页列表</param>
    /// <param name="forExcel">是否是Excel文件数据</param>
    /// <returns>业务员业绩明细统计页面列表分页模型</returns>
    public virtual async Task<PerformanceReportPagedListModel> PreparePerformanceReportPagedListModelAsync(PerformanceReportPagedListModel model, IPagedList<Contract> contractPagedList, bool forExcel = false)
    {
        //货币
        var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

        // Running total of converted purchase cost across the page's contracts. The lambda below
        // adds to it, so it is only complete after ToListAsync finishes.
        var orderTotalCostSum = 0m;
        
        // One dictionary per contract on the current page, in page order. Several related lists
        // and names are loaded per contract, so cost grows with page size.
        model.DataSource = await contractPagedList.SelectAwait(async contract =>
        {
            // Orders whose ProductCategoryId is 5 are counted as gift cost below, and all other
            // orders as purchase cost. The two sums therefore split the order total with no
            // overlap.
            var orderList = (await _orderService.GetListByContractIdAsync(contract.Id, "asc")).ToList();
        
            // Charge amounts are converted with their own Rate and then divided by contract.Rate
            // to bring them into the contract's currency. For example, 100 at rate 0.5 with a
            // contract rate of 0.25 gives 50 / 0.25 = 200. A contract.Rate of zero makes this
            // decimal division throw.
            var contractChargeList = (await _contractChargeService.GetListAsync(contract.Id)).ToList();
        
            //采购总成本金额
            var totalOrderCostMoney = orderList.FindAll(o => o.ProductCategoryId != 5).Sum(o => o.OrderTotalCostMoney);
        
            //赠送成本金额
            var giftCostMoney = orderList.FindAll(o => o.ProductCategoryId == 5).Sum(o => o.OrderTotalCostMoney);
        
            //合同其他收入金额
            var contractOtherIncome = Math.Round(contractChargeList.FindAll(cc => cc.IsIncome is true).Sum(cc => cc.ChargeMoney * cc.Rate) / contract.Rate, 2);
        
            //合同其他支出金额
            var contractOtherExpense = Math.Round(contractChargeList.FindAll(cc => cc.IsIncome is not true).Sum(cc => cc.ChargeMoney * cc.Rate) / contract.Rate, 2);
        
            //采购总成本金额折合美金汇总
            orderTotalCostSum += Math.Round(totalOrderCostMoney * contract.Rate, 2);
            
            // Keys must match the Field values of the header list, because the Excel export looks
            // cells up by header.Field. receivableMoney, profit, profitRate and salesCommissions
            // are written as 0 here.
            var dic = new Dictionary<string, object>
            {
                {"gid", contract.Gid.ToString("N")},  
                {"contractNo", contract.ContractNo}, 
                {"contractBatch", contract.ContractBatch},
                {"salesName", await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId).GetAsync(m => m.Realname)},
                {"totalMoney", contract.TotalMoney},
                {"receivableMoney", 0}, 
                {"receivedMoney", contract.ReceivedAmount},
                {"totalOrderCostMoney", totalOrderCostMoney}, 
                {"giftCostMoney", giftCostMoney}, 
                {"contractOtherIncome", contractOtherIncome}, 
                {"contractOtherExpense", contractOtherExpense}, 
                {"profit", 0},
                {"profitRate", 0},
                {"salesCommissions", 0},
                {"symbol", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode)},
                {"currencyCode", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode)},
                { "clearing", contract.Clearing },
                {"countryName", (await _countryService.GetEntityByIdAsync(contract.CountryId).GetAsync(m => m?.CountryName)).ToPlaceHolderString("-")}
            };
        
            // Excel-only columns, which need the freight-forwarder records. The on-screen list
            // skips that extra query.
            if (forExcel)
            {
                var logisticsFreightForwarder = await _logisticsFreightForwarderMappingService.GetListByContractIdAsync(contract.Id);
                
                // Freight and Premium are taken as they are, while TelexRelease and Other are each
                // scaled by RateOfInland. The sum is then multiplied by contract.Rate.
                var logisticsCostSum = logisticsFreightForwarder.Sum(lff => lff.Freight + lff.Premium + lff.TelexRelease * lff.RateOfInland + lff.Other * lff.RateOfInland) * contract.Rate;
                
                // Total cost is purchase plus gift cost plus other expense plus logistics, minus
                // other income, rounded to two places.
                var totalCostMoneySum = Math.Round(totalOrderCostMoney + giftCostMoney + contractOtherExpense + logisticsCostSum - contractOtherIncome, 2);
                
                dic.Add("receivedMoneyUSD", Math.Round(contract.ReceivedAmount * contract.Rate, 2));
                dic.Add("totalOrderCostMoneyUSD", Math.Round(totalOrderCostMoney * contract.Rate, 2));
                // The fee columns are raw per-contract sums without any rate applied. Inland
                // appears only here and is not part of logisticsCostSum.
                dic.Add("freight", logisticsFreightForwarder.Sum(lff => lff.Freight));
                dic.Add("premium", logisticsFreightForwarder.Sum(lff => lff.Premium));
                dic.Add("inland", logisticsFreightForwarder.Sum(lff => lff.Inland));
                // TelexRelease and Other are shown together as one column, unscaled, unlike in
                // logisticsCostSum.
                dic.Add("otherFreight", logisticsFreightForwarder.Sum(lff => lff.TelexRelease + lff.Other));
                dic.Add("totalCostMoneySum", totalCostMoneySum);
                dic.Add("totalCostMoneySumUSD", Math.Round(totalCostMoneySum * contract.Rate, 2));
                dic.Add("rate", contract.Rate);
                dic.Add("profitUSD", 0);
                dic.Add("salesCommissionsUSD", 0);
            }
            
            return dic;
        }).ToListAsync();
        
        // Paging metadata comes from the source list. The sums below cover only the contracts on
        // this page, and each is rounded to two places before adding.
        model.LoadPagedList(contractPagedList);
        model.TotalMoneySum = contractPagedList.Sum(c1 => Math.Round(c1.TotalMoney * c1.Rate, 2));
        model.OrderTotalCostSum = orderTotalCostSum;
        model.ReceivedAmountSum = contractPagedList.Sum(c1 => Math.Round(c1.ReceivedAmount * c1.Rate, 2));
        // The commission total is written as 0, matching the 0 values in each row.
        model.SalesCommissionsSum = 0;
        model.CurrencyCode = defaultCurrency.CurrencyCode;

        return model;
    }

    /// <summary>
    /// 导出业务员业绩明细统计报表Excel
    /// </summary>
    /// <param name="model">业务员业绩明细统计页面列表分页模型</param>
    /// <returns>Excel相对路径</returns>
    public virtual async Task<string> ExportPerformanceReportToExcelAsync(PerformanceReportPagedListModel model)
    {
        //准备业务员业绩明细统计页面列表预模型
        var preModel = await PreparePerformanceReportListPreModelAsync(new PerformanceReportListPreModel(), forExcel: true);
        
        //Excel文件名
        var fileName = $"业务员业绩明细统计报表_{DateTime.Now:yyMMddHHmmssff}.xlsx";
        
        // The header list from the Excel pre-model decides both the column count and the order of
        // values in each row.
        var columnLength = preModel.HeaderData.Count();

        // With fewer than two headers no file is produced and an empty path is returned.
        if (columnLength < 2)
            return "";

        // The cast requires DataSource to hold a List of dictionaries, which is what ToListAsync
        // stores in PreparePerformanceReportPagedListModelAsync.
        var dataList = (List<Dictionary<string, object>>)model.DataSource;
        
        // The template is opened read-only through FileInfo, and the result is saved under a new
        // name. Because the name is stamped to hundredths of a second, an existing file with it is
        // deleted first.
        var filePath = CommonHelper.DefaultFileProvider.MapPath("~/uploadfile/template/report.xlsx");
        
        var newFilePath = CommonHelper.DefaultFileProvider.MapPath("~/uploadfile/temp/" + fileName);

        if (File.Exists(newFilePath))
            File.Delete(newFilePath);

        //空数据显示文本
        var noneText = await _localizationService.GetResourceAsync("common.exportExcel.None");
        

        using (var package = new ExcelPackage(new FileInfo(filePath)))
        {
            // The template's first sheet carries the title in row 1, headers in row 2 and one
            // styled data row at row 3.
            var worksheet = package.Workbook.Worksheets[0];
            
            // The template provides two columns, so extra columns are inserted with styles copied
            // from column 2. For example, 8 headers insert 6 columns.
            if (columnLength > 2)
                worksheet.InsertColumn(2, columnLength - 2, 2);
            
            // The template has a single data row, so rows are added with row 3's styles for the
            // rest. For example, 10 rows insert 9.
            if (dataList.Count > 1)
                worksheet.InsertRow(3, dataList.Count - 1, 3);
            
            var startColumns = 1;
            
            //添加表头
            foreach (var header in preModel.HeaderData)
            {
                // Headers go in row 2, one per column from column 1 in list order.
                worksheet.Cells[2, startColumns].Value = header.Header;

                startColumns += 1;
            }
            
            var startRows = 3;
            
            //添加数据
            foreach (var dic in dataList)
            {
                // Each data row restarts at column 1 and follows header order. Keys in the
                // dictionary that have no header are ignored.
                startColumns = 1;

                foreach (var header in preModel.HeaderData)
                {
                    // A missing key, null, or a value whose text is empty is replaced by the
                    // localized "none" text.
                    var value = dic.TryGetValue(header.Field, out var obj) && !String.IsNullOrEmpty(obj?.ToString()) ? obj : noneText;

                    // Boolean columns show 是 only when the text is "true" in any case. Every other
                    // value becomes 否, including the substituted none text.
                    if (header.FieldType.Equals("boole"))
                        value = value.ToString().ToLower().Equals("true") ? "是" : "否";
                    
                    worksheet.Cells[startRows, startColumns].Value = value;

                    worksheet.Row(startRows).Height = 24;
                    
                    startColumns += 1;
                }
                
                startRows += 1;
            }

            //标题
            worksheet.Cells[1, 1].Value = "业务员业绩明细统计报表";
            
            //列最小宽度
            var columnMinWidth = 6;
            
            //列最大宽度
            var columnMaxWidth = 50;

            // Narrow tables get a larger minimum width with integer division. For example, 3
            // columns give 84 / 3 = 28 and 4 give 21. The earlier return guarantees columnLength
            // is at least 2, so there is no divide by zero.
            if (columnLength < 5)
                columnMinWidth = 84 / columnLength;

            worksheet.Cells.AutoFitColumns(columnMinWidth, columnMaxWidth);
            
            package.SaveAs(new FileInfo(newFilePath));
        }
        
        // Returns the site-relative path of the saved file rather than the physical path.
        return string.Format("/uploadfile/temp/{0}", fileName);
    }

    /// <summary>
    /// 准备销售合同应收报表页面列表预模型
    /// </summary>
    /// <param name="preModel">销售合同应收报表页面列表预模型</param>
    /// <param name="forExcel">是否是Excel文件数据</param>
    /// <returns>销售合同应收报表页面列表预模型</returns>
    public virtual async Task<ContractReceivableReportListPreModel> PrepareContractReceivableReportListPreModelAsync(ContractReceivableReportListPreModel preModel, bool forExcel = false)
    {
        //当前用户
        var loginUser = await _workContext.GetCurrentUserinfoAsync();
        
        // Field values here must match the dictionary keys built in
        // PrepareContractReceivableReportPagedListModelAsync. In Excel mode the currency column
        // sits after the salesperson, and the rate and USD columns sit before the region.
        var headerData = new List<TableOptionsModel>
        {
            new TableOptionsModel{ Field = "contractNo", Header = "合同编号", FieldType = "text" },
            new TableOptionsModel{ Field = "contractBatch", Header = "订单号", FieldType = "text" },
            new TableOptionsModel{ Field = "salesName", Header = "业务员", FieldType = "text" }
        };

        if (forExcel)
            headerData.Add(new TableOptionsModel { Field = "currencyCode", Header = "货币类型", FieldType = "text" });
        
        headerData.Add(new TableOptionsModel { Field = "launchDate", Header = "合同确认日期", FieldType = "date" });
        headerData.Add(new TableOptionsModel { Field = "receivableMoney", Header = "合同应收金额", FieldType = "symbolmoney" });
        headerData.Add(new TableOptionsModel { Field = "receivedMoney", Header = "到款金额", FieldType = "symbolmoney" });
        headerData.Add(new TableOptionsModel { Field = "shippedContractTotalMoney", Header = "发货金额", FieldType = "symbolmoney" });
        headerData.Add(new TableOptionsModel { Field = "receivableFreight", Header = "应收运费", FieldType = "symbolmoney" });

        if (forExcel)
        {
            headerData.Add(new TableOptionsModel { Field = "rate", Header = "合同汇率", FieldType = "number" });
            headerData.Add(new TableOptionsModel { Field = "receivedMoneyUSD", Header = "到款金额(美元)", FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "shippedContractTotalMoneyUSD", Header = "发货金额(美元)", FieldType = "symbolmoney" });
        }

        headerData.Add(new TableOptionsModel { Field = "countryName", Header = "销往地区", FieldType = "text" });
        
        preModel.HeaderData = headerData;
        
        //准备业务员（所有人员）选项列表项
        preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(loginUser, true);
        
        //发货状态列表
        preModel.StatusList = PrepareShippedStatusList();  

        return preModel;
    }

    /// <summary>
    /// 准备销售合同应收报表页面列表分页模型
    /// </summary>
    /// <param name="model">销售合同应收报表页面列表分页模型</param>
    /// <param name="userinfoIds">拥有者ID列表（集合）</param>
    /// <param name="contractList">合同列表</param>
    /// <param name="storeId">门店ID</param>
    /// <param name="salesId">分配用户ID</param>
    /// <param name="searchText">合同编号或订单号</param>
    /// <param name="forExcel">是否是Excel文件数据</param>
    /// <returns>销售合同应收报表页面列表分页模型</returns>
    public virtual async Task<ContractReceivableReportPagedListModel> PrepareContractReceivableReportPagedListModelAsync(ContractReceivableReportPagedListModel model, int[] userinfoIds, IList<Contract> contractList, int storeId = 0, int salesId = 0, string searchText = "", bool forExcel = false)
    {
        // Only the currency code is used, to label the converted totals.
        var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

        // The received total covers the whole contractList, converted by each contract's rate and
        // not rounded. The shipped and freight totals are built per contract inside the lambda
        // instead.
        var receivedAmountSum = contractList.Sum(c => c.ReceivedAmount * c.Rate);

        var shippedContractTotalMoneySum = 0m;

        var receivableFreightSum = 0m;

        var endingReceivable = 0m;
        
        model.DataSource = await contractList.SelectAwait(async contract =>
        {
            // Shipped value is ShippedQuantity times DiscountPrice for each order product.
            // Quantities not yet shipped add nothing.
            var orderProductList =
                (await _orderProductService.GetListByContractIdAsync(contract.Id)).ToList();

            //已发系统合同商品总金额
            var shippedContractTotalMoney = orderProductList.Sum(op => op.ShippedQuantity * op.DiscountPrice);
            
            var logisticsList = await _logisticsService.GetListAsync(contract.Id);

            var receivableFreight = logisticsList.Sum(l => l.ReceivableFreight);

            // Both running totals are converted with contract.Rate before being added, so they
            // share the received total's currency.
            shippedContractTotalMoneySum += shippedContractTotalMoney * contract.Rate;

            receivableFreightSum += receivableFreight * contract.Rate;
            
            var dic = new Dictionary<string, object>
            {
                {"gid", contract.Gid.ToString("N")},
                {"contractNo", contract.ContractNo},
                {"contractBatch", contract.ContractBatch},
                {"salesName", await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId).GetAsync(m => m.Realname)},
                {"launchDate", !contract.ExecutionStartDateUtc.HasValue ? "-" : contract.ExecutionStartDateUtc.Value.ToString("yyyy/MM/dd")},
                {"receivableMoney", 0},
                {"receivedMoney", contract.ReceivedAmount},
                {"shippedContractTotalMoney", shippedContractTotalMoney},
                {"receivableFreight", receivableFreight},
                {"symbol", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode)},
                {"currencyCode", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode)},
                {"countryName", (await _countryService.GetEntityByIdAsync(contract.CountryId).GetAsync(m => m?.CountryName)).ToPlaceHolderString("-")}
            };

            // Excel mode adds the rate and converted amounts. Their keys match the extra headers
            // added in the pre-model when forExcel is true.
            if (forExcel)
            {
                dic.Add("rate", contract.Rate);
                dic.Add("receivedMoneyUSD", Math.Round(contract.ReceivedAmount * contract.Rate, 2));
                dic.Add("shippedContractTotalMoneyUSD", Math.Round(shippedContractTotalMoney * contract.Rate, 2));
            }
            
            return dic;
        }).ToListAsync();
        
        // Uses pageSize int.MaxValue to read every unclaimed record in one page. This query is not
        // filtered by salesperson.
        var unclaimedAmountPagedList =
            await _currentAccountService.GetPagedListAsync(status: (int)CurrentAccountStatus.Unclaimed, pageSize: int.MaxValue);

        var unclaimedAmountSum = unclaimedAmountPagedList.Sum(ca => Math.Round(ca.Money * ca.Rate, 2));

        // Unallotted amounts are limited to the given owner ids and also read in one page.
        var unAllotmentAmountPagedList =
            await _currentAccountService.GetPagedListAsync(status: (int)CurrentAccountStatus.UnAllotment,
                salesIds: userinfoIds, pageSize: int.MaxValue);
        
        var unAllotmentAmountSum = unAllotmentAmountPagedList.Sum(ca => Math.Round(ca.UnAllotmentAmount * ca.Rate, 2));
        
        // Ending receivable is shipped plus freight minus received. For example, 1000 + 50 − 600 =
        // 450.
        endingReceivable = shippedContractTotalMoneySum + receivableFreightSum - receivedAmountSum;

        // Unallotted money is subtracted only when no search text is given. With 100 unallotted,
        // the example becomes 350. Searching for one contract or order keeps 450.
        if (String.IsNullOrEmpty(searchText))
            endingReceivable -= unAllotmentAmountSum;

        // The unclaimed total is reported but is never subtracted from the ending receivable.
        model.UnclaimedAmountSum = unclaimedAmountSum;
        model.UnAllotmentAmountSum = unAllotmentAmountSum;
        model.ReceivedAmountSum = receivedAmountSum;
        model.ShippedContractTotalMoneySum = shippedContractTotalMoneySum;
        model.ReceivableFreightSum = receivableFreightSum;
        model.EndingReceivableSum = endingReceivable;
        model.CurrencyCode = defaultCurrency.CurrencyCode;

        return model;
    }
}
