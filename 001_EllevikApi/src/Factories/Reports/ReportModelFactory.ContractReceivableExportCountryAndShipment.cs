/*
 * Builds report data for the API: an Excel export of contract receivables, per-country shipping
 * totals, a freight forwarder's estimated versus actual costs, and the column list and rows of the
 * shipment report. Header lists of TableOptionsModel give each column's Field, Header and
 * FieldType. Rows are dictionaries keyed by those Field names, so a row shows in a column only
 * when a key matches a header Field. Running totals are kept in locals that the SelectAwait
 * lambdas add to as each row is projected. Those totals are then copied onto the returned model.
 */
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Utility;
using Ellevik.Services;
using Ellevik.Services.Contracts;
using Ellevik.Services.Localization;
using Ellevik.Services.Orders;
using Ellevik.Services.Shipments;
using OfficeOpenXml;
using OfficeOpenXml.Style;

#nullable enable

namespace Ellevik.Api.Factories.Reports
{
    /// <summary>
    /// Represents the report model factory implementation
    /// </summary>
    public partial class ReportModelFactory : IReportModelFactory
    {
        /// <summary>
        /// Fills a copy of the report template with one header row and one row per record, saves it
        /// under a time-stamped name in the temp upload folder, and returns its URL path. Returns
        /// an empty string when there are too few columns.
        /// </summary>
        public virtual async Task<string> ExportContractReceivableReportToExcelAsync(ContractReceivableReportPagedListModel model)
        {
            // The header list from this pre-model sets the column count, the column order, the
            // titles and how each cell value is shown.
            var preModel = await PrepareContractReceivableReportListPreModelAsync(new ContractReceivableReportListPreModel(), true);

            // The file name is stamped with year, month, day, hours, minutes, seconds and hundredths.
            string fileName = string.Format("合同应收明细统计报表_{0}.xlsx", DateTime.Now.ToString("yyMMddHHmmssff"));

            int columnLength = preModel.HeaderData.Count();

            // The template holds two columns, and the insert below adds only the columns beyond
            // those two. With fewer than two headers no file is written and the caller gets ""
            // instead of a path.
            if (columnLength < 2)
            {
                return "";
            }

            // The cast throws InvalidCastException unless DataSource really holds a
            // List<Dictionary<string, object>>.
            List<Dictionary<string, object>> dataList = (List<Dictionary<string, object>>)model.DataSource;

            // The template is only read. The filled workbook is saved to newFilePath, so the
            // template stays unchanged for later exports.
            string filePath = Core.CommonHelper.DefaultFileProvider.MapPath("~/uploadfile/template/report.xlsx");

            // The physical output path sits in the temp folder, and the URL path returned at the
            // end points at it.
            string newFilePath = Core.CommonHelper.DefaultFileProvider.MapPath("~/uploadfile/temp/" + fileName);

            // Removes any leftover file with the same stamped name before the new workbook is
            // saved there.
            if (File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
            }

            // Localized text written into any cell whose field is missing or empty.
            var noneDefault = await _localizationService.GetResourceAsync("common.exportExcel.None");


            using (var package = new ExcelPackage(new FileInfo(filePath)))
            {
                var worksheet = package.Workbook.Worksheets[0];

                //插入列
                if (columnLength > 2)
                {
                    // Inserts columns at column 2 that copy column 2's style. Example: 5 headers
                    // give 3 new columns, so columns 1 to 5 are all styled.
                    worksheet.InsertColumn(2, columnLength - 2, 2);
                }

                if (dataList.Count > 1)
                {
                    // The template has one styled data row at row 3. Example: 10 records insert 9
                    // rows copied from row 3, giving data rows 3 to 12. With 0 or 1 record nothing
                    // is inserted.
                    worksheet.InsertRow(3, dataList.Count - 1, 3);
                }

                int k = 1;
                foreach (var h in preModel.HeaderData)
                {
                    // Header titles go in row 2, left to right, in HeaderData order. EPPlus
                    // columns start at 1.
                    worksheet.Cells[2, k].Value = h.Header; k++;
                }

                // Data starts under the header row. Row 1 holds the title and row 2 the headers.
                int rowNum = 3;
                //数据输出
                foreach (Dictionary<string, object> dic in dataList)
                {
                    k = 1;
                    foreach (var h in preModel.HeaderData)
                    {
                        object? value;

                        // A missing key, a null or an empty string becomes the placeholder. A
                        // value such as 0 is kept, because its text "0" is not empty.
                        if (!dic.TryGetValue(h.Field, out value) || string.IsNullOrEmpty(value?.ToString()))
                        {
                            value = noneDefault;
                        }

                        if (h.FieldType.Equals("boole"))
                        {
                            // Any value whose text is "true" in any letter case becomes 是.
                            // Everything else, the placeholder included, becomes 否.
                            value = (value).ToString().ToLower().Equals("true") ? "是" : "否";
                        }

                        // Row height is set again for every cell, so each data row ends at 24
                        // points.
                        worksheet.Cells[rowNum, k].Value = value; worksheet.Row(rowNum).Height = 24.00; k++;
                    }
                    rowNum++;
                }

                // The report title goes in the top-left cell, above the header row.
                worksheet.Cells[1, 1].Value = "合同应收统计报表";//标题


                //工作表自适应列宽
                double minWidth = 6.00;
                double maxWidth = 50.00;

                if (columnLength < 5)
                {
                    // Narrow tables get a larger minimum so they spread across the sheet. The
                    // division is integer: 2 columns give 42, 3 give 28 and 4 give 21.
                    minWidth = 84 / columnLength;
                }

                // EPPlus sizes each column to its content, clamped between minWidth and maxWidth.
                worksheet.Cells.AutoFitColumns(minWidth, maxWidth);

                package.SaveAs(new FileInfo(newFilePath));
            }

            // Returns a site-relative URL, not the physical path used for saving.
            return string.Format("/uploadfile/temp/{0}", fileName);
        }

        //国家统计
        public virtual async Task<CountryReportPagedListModel> PrepareCountryReportPagedListModel(CountryReportPagedListModel model, IList<Country> countryList, DateTime begin, DateTime end)
        {
            // With no countries the model comes back as passed in, with DataSource and the totals
            // left unset.
            if (!countryList.Any())
                return model;

            //货币
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

            var logisticsContainerProducts = (await _logisticsContainerProductService.GetLoadingListAsync(0, begin, end)).ToList();



            // Grand totals over all countries, added to inside the per-country lambda below.
            decimal totalShippedQuantity = 0;

            decimal totalMoneySum = 0;


            //list
            var items = await countryList.SelectAwait(async country =>
            {
                // Logistics records for this country within the begin and end period.
                var logisticsList = await _logisticsService.GetListByCountryIdAsync(country.Id, begin, end);

                var logisticsIds = new int[] { };

                if (logisticsList.Count > 0)
                {
                    logisticsIds = logisticsList.Select(l => l.Id).ToArray();
                }

                // Container product lines that belong to this country's logistics records.
                var logisticsContainerProductList = await _logisticsContainerProductService.GetListByLogisticsIdAsync(logisticsIds);

                decimal contractMoneyAmount = 0;

                // Each line needs three lookups (order product, order, contract) to reach the
                // contract price and rate.
                foreach (var item in logisticsContainerProductList)
                {
                    var orderProduct = await _orderProductService.GetEntityByIdAsync(item.OrderProductId);

                    var order = await _orderService.GetEntityByIdAsync(orderProduct.OrderId);

                    var contract = await _contractService.GetEntityByIdAsync(order.ContractId);

                    // Amount is shipped quantity × contract price × contract rate. Example: 100 ×
                    // 2.5 × 7 = 1750.
                    contractMoneyAmount += item.ShippedQuantity * orderProduct.ContractPrice * contract.Rate;
                }

                // The same shipped-quantity sum is added to the grand total here and written to
                // the row below.
                totalShippedQuantity += logisticsContainerProductList.Sum(lcp => lcp.ShippedQuantity);
                totalMoneySum += contractMoneyAmount;

                // Every row carries the default currency's code, whichever contract the amounts
                // came from.
                return new Dictionary<string, object>
                {
                    ["id"] = country.Id,
                    ["countryName"] = country.CountryName,
                    ["continent"] = country.Continent,
                    ["shippedQuantity"] = logisticsContainerProductList.Sum(lcp => lcp.ShippedQuantity),
                    ["contractMoneyAmount"] = contractMoneyAmount,
                    ["currencyCode"] = defaultCurrency.CurrencyCode
                };
            }).ToListAsync();

            // One row per country, in the order of countryList.
            model.DataSource = items;

            model.TotalShippedQuantity = totalShippedQuantity;

            model.TotalMoneySum = totalMoneySum;

            // The model's currency code is the same default currency code given to every row.
            model.CurrencyCode = defaultCurrency.CurrencyCode;

            return model;
        }

        public virtual async Task<object> PrepareFreightForwarderStatsDetailAsync(FreightForwarder freightForwarder, int year, int month, int status)
        {
            // Month 0 makes a whole-year title. Any other month makes a year-and-month title.
            string title = month == 0 ? $"{ year}年度" : $"{ year}年{ month}月份";

            // The returned start and end bound the query for completed logistics below.
            var dateRanges = Core.CommonHelper.GetDateTimeRange(year, month);
            var firstDay = dateRanges.start;
            var lastDay = dateRanges.end;

            // Completed logistics for this freight forwarder within the period. The status filter
            // below is applied in memory.
            var logisticsList = (await _logisticsService.GetCompletedListAsync(firstDay, lastDay, freightForwarder.Id)).ToList();

            // The status filter applies whenever a status above 0 is given. If no record
            // matches, an empty list is returned.
            if (status > 0)
            {
                logisticsList = logisticsList.FindAll(l => l.LogisticsClearingStatusId == status);
            }

            
            //货代内陆费
            var list1 = await _logisticsFreightForwarderMappingService.GetListAsync(freightForwarder.Id, logisticsList.Select(l => l.Id).ToArray(), false);
            // Forwarder cost rows for the logistics ids left after filtering. Their Inland,
            // Freight and Premium fields are the actual costs set against the estimates.
            var logisticsFreightForwarderList = list1.ToList();

            // The first mapping row's inland currency is used for every inland figure. With no
            // mapping rows the id falls back to 1.
            int currencyIdOfInland = logisticsFreightForwarderList.FirstOrDefault()?.CurrencyIdOfInland ?? 1;

            // Each logistics record gets one row, whose actual costs are the sums of the mapping
            // rows with its LogisticsId. Freight and premium warning flags are true only when the
            // actual sum exceeds the estimate: an estimate of 1000 against actuals of 1200 sets
            // the flag, and equal amounts do not. Estimated totals add up the filtered logistics,
            // and actual totals add up all fetched mapping rows. Inland amounts show the chosen
            // currency code, and freight and premium use the default formatting.
            return new
            {
                freightForwarderName = freightForwarder.Name,
                dateTitle = title,
                dataList = await logisticsList.SelectAwait(async l => new
                {
                    id = l.Id,
                    isDetailDisplay = false,
                    Gid = l.Gid.ToString("N"),
                    contractNo = await _contractService.GetEntityByIdAsync(l.ContractId).GetAsync(m => m.ContractNo),
                    orderShipDate = l.OrderShipDate.DateTimeToString(),
                    shippingDate = l.ShippingDate.DateTimeToString(),
                    shippingDays = l.ShippingDays,
                    inland = l.EstimatedInland.MoneyToString(false, await _currencyService.GetCurrencyByIdAsync(currencyIdOfInland).GetAsync(m => m.CurrencyCode)),
                    inlandActual = logisticsFreightForwarderList.FindAll(lff => lff.LogisticsId == l.Id).Sum(lff => lff.Inland).MoneyToString(false, await _currencyService.GetCurrencyByIdAsync(currencyIdOfInland).GetAsync(m => m.CurrencyCode)),
                    freight = l.EstimatedFreight.MoneyToString(),
                    freightActual = logisticsFreightForwarderList.FindAll(lff => lff.LogisticsId == l.Id).Sum(lff => lff.Freight).MoneyToString(),
                    freightWarningIcon = (logisticsFreightForwarderList.FindAll(lff => lff.LogisticsId == l.Id).Sum(lff => lff.Freight) - l.EstimatedFreight) > 0 ? true : false,
                    premium = l.EstimatedPremium.MoneyToString(),
                    premiumActual = logisticsFreightForwarderList.FindAll(lff => lff.LogisticsId == l.Id).Sum(lff => lff.Premium).MoneyToString(),
                    premiumWarningIcon = (logisticsFreightForwarderList.FindAll(lff => lff.LogisticsId == l.Id).Sum(lff => lff.Premium) - l.EstimatedPremium) > 0 ? true : false,
                    orderStatus = l.LogisticsClearingStatusId,
                    orderStatusText = l.LogisticsClearingStatus.GetDescription()
                }).ToListAsync(),
                inlandTotal = logisticsList.Sum(l => l.EstimatedInland).MoneyToString(false, await _currencyService.GetCurrencyByIdAsync(currencyIdOfInland).GetAsync(m => m.CurrencyCode)),
                inlandActualTotal = logisticsFreightForwarderList.Sum(lff => lff.Inland).MoneyToString(false, await _currencyService.GetCurrencyByIdAsync(currencyIdOfInland).GetAsync(m => m.CurrencyCode)),
                freightTotal = logisticsList.Sum(l => l.EstimatedFreight).MoneyToString(),
                freightActualTotal = logisticsFreightForwarderList.Sum(lff => lff.Freight).MoneyToString(),
                premiumTotal = logisticsList.Sum(l => l.EstimatedPremium).MoneyToString(),
                premiumActualTotal = logisticsFreightForwarderList.Sum(lff => lff.Premium).MoneyToString()
            };
        }

        /// <summary>
        /// Builds the shipment report's columns in display order. Turning on forExcel adds contract
        /// number, customer name, currency and rate columns at set places, for export only.
        /// </summary>
        public virtual async Task<ShipmentReportListPreModel> PrepareShipmentReportListPreModelAsync(ShipmentReportListPreModel preModel, bool forExcel = false)
        {
            //获取业务员列表
            var loginedUser = await _workContext.GetCurrentUserinfoAsync();

            // Each Field here must match a key in the row dictionaries built by
            // PrepareShipmentReportPagedListModelAsync, or that column has no value.
            List<TableOptionsModel> headerData = new List<TableOptionsModel>
            {
                new TableOptionsModel { Field = "salesName",        Header = "业务员",          FieldType = "text" }
            };

            // Inserted right after the salesperson, so in Excel the contract number comes second.
            if (forExcel)
                headerData.Add(new TableOptionsModel { Field = "contractNo",      Header = "合同编号",       FieldType = "text" });

            headerData.Add(new TableOptionsModel { Field = "contractBatch",      Header = "订单号",       FieldType = "text" });

            // Inserted between the order number and the category name, in Excel only.
            if (forExcel)
                headerData.Add(new TableOptionsModel { Field = "customerName",      Header = "客户名称",       FieldType = "text" });

            headerData.Add(new TableOptionsModel { Field = "productCategoryName",      Header = "分类名称",       FieldType = "text" });
            headerData.Add(new TableOptionsModel { Field = "productNo",      Header = "商品编号",       FieldType = "text" });
            headerData.Add(new TableOptionsModel { Field = "product_model",      Header = "规格/型号",       FieldType = "text" });
            headerData.Add(new TableOptionsModel { Field = "upbattery",      Header = "待包装电池型号",       FieldType = "text" });
            headerData.Add(new TableOptionsModel { Field = "shellconfig",      Header = "外壳型号",       FieldType = "text" });
            headerData.Add(new TableOptionsModel { Field = "product_battery_type",      Header = "电池类型",       FieldType = "text" });
            headerData.Add(new TableOptionsModel { Field = "supplierName",      Header = "供应商",       FieldType = "text" });
            headerData.Add(new TableOptionsModel { Field = "shippedQuantity",      Header = "装柜数量",       FieldType = "number" });
            headerData.Add(new TableOptionsModel { Field = "netWeight",      Header = "净重(干)",       FieldType = "number" });
            headerData.Add(new TableOptionsModel { Field = "netWeightTotal",      Header = "总净重",       FieldType = "number" });

            if (forExcel)
            {
                // Currency and rate go before the cost columns, since those amounts are in the
                // contract's own currency.
                headerData.Add(new TableOptionsModel { Field = "currencyCode",      Header = "货币类型",       FieldType = "text" });
                headerData.Add(new TableOptionsModel { Field = "rate",      Header = "合同汇率",       FieldType = "number" });
            }

            // The symbolmoney type marks the six money columns that follow, including the USD
            // totals.
            headerData.Add(new TableOptionsModel { Field = "productCost",      Header = "成本单价",       FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "productCostTotal",      Header = "成本总价",       FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "contractPrice",      Header = "合同单价",       FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "contractPriceTotal",      Header = "合同总价",       FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "productCostUSDTotal",      Header = "成本美元总价",       FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "contractPriceUSDTotal",      Header = "合同美元总价",       FieldType = "symbolmoney" });
            headerData.Add(new TableOptionsModel { Field = "loadingDate",      Header = "装柜日期",       FieldType = "text" });
            headerData.Add(new TableOptionsModel { Field = "countryName",      Header = "销往地区",       FieldType = "text" });
            // A boole field, which the Excel loop above turns into 是 or 否. Rows always supply
            // false here, so it shows as 否.
            headerData.Add(new TableOptionsModel { Field = "clearing",      Header = "是否结算",       FieldType = "boole" });

            preModel.HeaderData = headerData;

            // Salesperson choices for the filter, based on the logged-in user.
            preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(loginedUser, true);

            preModel.StatusList = PrepareShippedStatusList();

            return preModel;
        }

        /// <summary>
        /// Builds one row per container product line on the current page. The four sums cover only
        /// the rows on this page.
        /// </summary>
        public virtual async Task<ShipmentReportPagedListModel> PrepareShipmentReportPagedListModelAsync(ShipmentReportPagedListModel model, IPagedList<LogisticsContainerProduct> logisticsContainerProductPagedList, bool forExcel = false)
        {
            //货币
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

            decimal shippedQuantitySum = 0;

            decimal netWeightTotalSum = 0;

            decimal productCostTotalSum = 0;

            decimal contractPriceTotalSum = 0;

            //数据list
            var items = await (logisticsContainerProductPagedList as IEnumerable<LogisticsContainerProduct>).SelectAwait(async x =>
            {      
                // Three lookups in a chain (order product, order, contract) give the prices, the
                // rate and the customer of the line.
                var orderProduct = await _orderProductService.GetEntityByIdAsync(x.OrderProductId);

                var order = await _orderService.GetEntityByIdAsync(orderProduct.OrderId);

                var contract = await _contractService.GetEntityByIdAsync(order.ContractId);

                // NetWeight is cast to decimal before multiplying. Example: 40 shipped × 12.5
                // gives 500.
                decimal netWeightTotal = x.ShippedQuantity * (decimal)orderProduct.NetWeight;

                decimal productCostTotal = x.ShippedQuantity * orderProduct.ProductCost;

                decimal productCostUSDTotal = 0;
                if (contract.Rate > 0)
                {
                    // The USD total divides by the contract rate. Example: 7000 / 7 = 1000. A rate
                    // of 0 or less leaves 0, so no division by zero happens.
                    productCostUSDTotal = productCostTotal / contract.Rate;
                }

                decimal contractPriceTotal = x.ShippedQuantity * orderProduct.ContractPrice;

                decimal contractPriceUSDTotal = 0;
                if (contract.Rate > 0)
                {
                    contractPriceUSDTotal = contractPriceTotal / contract.Rate;
                }

                // Only the four local-currency sums are added up here. The USD totals are not
                // summed.
                shippedQuantitySum += x.ShippedQuantity;
                netWeightTotalSum += netWeightTotal;
                productCostTotalSum += productCostTotal;
                contractPriceTotalSum += contractPriceTotal;

                // A null salesperson leaves salesName null and sets deptId to 0.
                var salesman = await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId);

                // Key/value attribute records of the order product. Find returns null when a key
                // is missing, so those columns may be null.
                var records = (await _orderProductRecordService.GetPagedListAsync(orderProduct.Id)).ToList();

                // Keys match the header Field names from PrepareShipmentReportListPreModelAsync.
                // The currencyId, orderStatus, deptName and deptId entries have no header column.
                return new Dictionary<string, object>
                {
                    ["id"] = x.Id,
                    ["customerName"] = await _customerService.GetEntityByIdAsync(contract.CustomerId).GetAsync(c => c.CustomerName),
                    ["salesName"] = salesman?.Realname,
                    ["contractNo"] = contract.ContractNo,
                    ["contractBatch"] = contract.ContractBatch,
                    ["currencyCode"] = await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode),
                    ["rate"] = contract.Rate,
                    ["loadingDate"] = x.ActualGoOutTime.DateTimeToString(),
                    ["countryName"] = (await _countryService.GetEntityByIdAsync(contract.CountryId).GetAsync(m => m?.CountryName)).ToPlaceHolderString("-"),
                    ["productCategoryName"] = await _productCategoryService.GetEntityByIdAsync(orderProduct.ProductCategoryId).GetAsync(m => m?.Name),
                    ["productNo"] = orderProduct.ProductNo,
                    ["product_model"] = records.Find(r => r.Key == "product_model")?.Value,
                    ["upbattery"] = records.Find(r => r.Key == "upbattery")?.Value,
                    ["shellconfig"] = records.Find(r => r.Key == "shellconfig")?.Value,
                    ["product_battery_type"] = records.Find(r => r.Key == "product_battery_type")?.Value,
                    ["supplierName"] = await _supplierService.GetEntityByIdAsync(orderProduct.SupplierId).GetAsync(m => m?.SupplierName),
                    ["shippedQuantity"] = x.ShippedQuantity,
                    ["netWeight"] = orderProduct.NetWeight,
                    ["netWeightTotal"] = netWeightTotal,
                    ["productCost"] = orderProduct.ProductCost,
                    ["productCostTotal"] = productCostTotal,
                    ["contractPrice"] = orderProduct.ContractPrice,
                    ["contractPriceTotal"] = contractPriceTotal,
                    ["productCostUSDTotal"] = productCostUSDTotal,
                    ["contractPriceUSDTotal"] = contractPriceUSDTotal,
                    ["currencyId"] = contract.CurrencyId,
                    ["orderStatus"] = await _logisticsService.GetEntityByIdAsync(x.LogisticsId).GetAsync(l => l.LogisticsClearingStatusId),
                    ["deptName"] = await _deptService.GetDeptNameAsync(salesman?.DeptId ?? 0), //业务员所属部门
                    ["deptId"] = salesman?.DeptId ?? 0,
                    ["clearing"] = false //默认为false
                };
            }).ToListAsync();

            // Rows keep the order of the paged list.
            model.DataSource = items;

            //统计
            model.LoadPagedList<LogisticsContainerProduct>(logisticsContainerProductPagedList);

            // The summary totals come from the running sums filled during projection, so they
            // cover only this page.
            model.ShippedQuantitySum = shippedQuantitySum;

            model.NetWeightTotalSum = netWeightTotalSum;

            model.ProductCostTotalSum = productCostTotalSum;

            model.ContractPriceTotalSum = contractPriceTotalSum;

            // The summary currency is the default currency, while each row's currencyCode comes
            // from its own contract.
            model.CurrencyCode = defaultCurrency.CurrencyCode;

            return model;
        }
    }
}
