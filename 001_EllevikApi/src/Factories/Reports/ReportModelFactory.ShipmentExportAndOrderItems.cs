/*
 * Builds the per-line data for the order-item report, and exports both the shipment and the
 * order-item reports as Excel files. Each report has a column configuration: a list of field key,
 * header text and field type. That list fixes the keys of the row dictionaries built for each
 * order product and the column order in the worksheet. Each export copies one shared template
 * workbook, inserts columns and rows, writes headers on row 2 and data from row 3, and puts the
 * title in A1. It then auto-fits widths, saves the copy in a temp folder and returns that copy's
 * relative URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Localization;

namespace Ellevik.Api.Factories.Reports;

/// <summary>
/// 报表Model Factory
/// </summary>
public partial class ReportModelFactory : IReportModelFactory
{
    #region Methods

    /// <summary>
    /// 导出发货明细统计表
    /// </summary>
    /// <param name="model">发货产品数据集</param>
    /// <returns>Excel文件路径</returns>
    public virtual async Task<string> ExportShipmentReportToExcelAsync(ShipmentReportPagedListModel model)
    {
        //Excel中的字段配置信息
        var preModel = await PrepareShipmentReportListPreModelAsync(new(), true);

        // The file name ends in a stamp running from a two-digit year down to hundredths of a
        // second, so exports made at different moments get different names.
        var fileName = $"出货明细明细统计报表_{DateTime.Now.ToString("yyMMddHHmmssff")}.xlsx";

        var columnLength = preModel.HeaderData.Count();

        // The template is laid out for at least two columns, and column insertion below starts at
        // column 2, so fewer than two columns returns an empty path and no file is written.
        if (columnLength < 2)
        {
            return "";
        }

        // 获取数据
        var dataList = (List<Dictionary<string, object>>)model.DataSource;

        // The template file is only opened for reading; the filled workbook is written to the temp
        // path at the end.
        string filePath = CommonHelper.DefaultFileProvider.MapPath("~/uploadfile/template/report.xlsx");
        var newFilePath = CommonHelper.DefaultFileProvider.MapPath($"~/uploadfile/temp/{fileName}");

        // Two exports that land in the same hundredth of a second share a name, and the later one
        // replaces the earlier file.
        if (File.Exists(newFilePath))
        {
            File.Delete(newFilePath);
        }

        // This localized text is written into every cell whose value is missing, null or empty.
        var defaultIsEmptyString = await _localizationService.GetResourceAsync("common.exportExcel.None");


        using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage(new FileInfo(filePath)))
        {
            OfficeOpenXml.ExcelWorksheet worksheet = package.Workbook.Worksheets[0];

            // The template has two columns, so columnLength - 2 columns are inserted before column
            // 2 and take that column's style; the first and last template columns stay at the two
            // ends.
            if (columnLength > 2)
            {
                worksheet.InsertColumn(2, columnLength - 2, 2);
            }

            // The template has one styled data row at row 3, so count - 1 copies are inserted
            // there; with 10 rows, 9 are inserted and data fills rows 3 to 12. With zero or one
            // row nothing is inserted.
            if (dataList.Count > 1)
            {
                worksheet.InsertRow(3, dataList.Count - 1, 3);
            }

            var colIndex = 1;
            foreach (var item in preModel.HeaderData)
            {
                // Header texts go on row 2 in configuration order, which is the same order used
                // for each data row below.
                worksheet.Cells[2, colIndex].Value = item.Header;
                colIndex++;
            }

            var rowIndex = 3;

            foreach (var order in dataList)
            {
                //写入数据
                colIndex = 1;
                foreach (var item in preModel.HeaderData)
                {
                    // A missing key, a null value, or a value whose text is empty gets the
                    // placeholder; a value such as 0 is kept because its text is "0".
                    var val = order.TryGetValue(item.Field, out var value) && !string.IsNullOrEmpty(value?.ToString()) ? value : defaultIsEmptyString;
                    if (item.FieldType == "boole")
                    {
                        // Values are compared as lower-case text, so a stored true becomes "是".
                        // Anything else becomes "否", including the placeholder for a missing
                        // value.
                        val = val.ToString().ToLower() == "true" ? "是" : "否";
                    }
                    worksheet.Cells[rowIndex, colIndex].Value = val;
                    // Every data row gets a fixed height of 24. The height is set again for each
                    // cell, but the result is the same.
                    worksheet.Row(rowIndex).Height = 24;
                    colIndex++;
                }
                rowIndex++;
            }

            //写入表头
            worksheet.Cells[1, 1].Value = "出货明细统计报表";

            var minWidth = 6;
            var maxWidth = 50;
            if (columnLength < 5)
            {
                // With few columns, the minimum width is raised so the table still spans the
                // sheet. Integer division: 2 columns give 42, 3 give 28, 4 give 21. columnLength
                // is at least 2 here, so there is no division by zero.
                minWidth = 84 / columnLength;
            }
            worksheet.Cells.AutoFitColumns(minWidth, maxWidth);

            package.SaveAs(new FileInfo(newFilePath));
        }

        // The returned path is relative and matches the temp folder the file was saved to.
        return $"/uploadfile/temp/{fileName}";
    }

    #region 下单明细统计报表

    /// <summary>
    /// 下单明细统计报表 —— 预备Model(用于列配置Modal)
    /// </summary>
    /// <param name="preModel">预备Model</param>
    /// <returns></returns>
    public virtual async Task<OrderItemsReportListPreModel> PrepareOrderItemsReportListPreModelAsync(OrderItemsReportListPreModel preModel, bool forExcel = false)
    {
        // The current user decides which salespeople appear in the user select list filled at the
        // end.
        var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
        var tableOptionsModelList = new List<TableOptionsModel>();
        // Field values must equal the keys set in PrepareOrderItemsReportPagedListModelAsync, or
        // the export writes the placeholder for that column. The order of the Add calls is the
        // column order.
        tableOptionsModelList.Add(new() { Field = "salesName", Header = "业务员", FieldType = "text" });
        // The export-only columns contractNo, customerName, currencyCode and rate raise the count
        // from 21 columns to 25.
        if (forExcel)
        {
            tableOptionsModelList.Add(new() { Field = "contractNo", Header = "合同编号", FieldType = "text" });
        }
        tableOptionsModelList.Add(new() { Field = "contractBatch", Header = "订单号", FieldType = "text" });
        if (forExcel)
        {
            tableOptionsModelList.Add(new() { Field = "customerName", Header = "客户名称", FieldType = "text" });
        }
        tableOptionsModelList.Add(new() { Field = "productCategoryName", Header = "分类名称", FieldType = "text" });
        tableOptionsModelList.Add(new() { Field = "productNo", Header = "商品编号", FieldType = "text" });
        tableOptionsModelList.Add(new() { Field = "product_model", Header = "规格/型号", FieldType = "text" });
        tableOptionsModelList.Add(new() { Field = "upbattery", Header = "待包装电池型号", FieldType = "text" });
        tableOptionsModelList.Add(new() { Field = "shellconfig", Header = "外壳型号", FieldType = "text" });
        tableOptionsModelList.Add(new() { Field = "product_battery_type", Header = "电池类型", FieldType = "text" });
        tableOptionsModelList.Add(new() { Field = "supplierName", Header = "供应商", FieldType = "text" });
        tableOptionsModelList.Add(new() { Field = "salesQuantity", Header = "下单数量", FieldType = "number" });
        tableOptionsModelList.Add(new() { Field = "netWeight", Header = "净重(干)", FieldType = "number" });
        tableOptionsModelList.Add(new() { Field = "netWeightTotal", Header = "总净重", FieldType = "number" });
        if (forExcel)
        {
            tableOptionsModelList.Add(new() { Field = "currencyCode", Header = "货币类型", FieldType = "text" });
            tableOptionsModelList.Add(new() { Field = "rate", Header = "合同汇率", FieldType = "number" });
        }
        tableOptionsModelList.Add(new() { Field = "productCost", Header = "成本单价", FieldType = "symbolmoney" });
        tableOptionsModelList.Add(new() { Field = "productCostTotal", Header = "成本总价", FieldType = "symbolmoney" });
        tableOptionsModelList.Add(new() { Field = "contractPrice", Header = "合同单价", FieldType = "symbolmoney" });
        tableOptionsModelList.Add(new() { Field = "contractPriceTotal", Header = "合同总价", FieldType = "symbolmoney" });
        tableOptionsModelList.Add(new() { Field = "productCostUSDTotal", Header = "成本美元总价", FieldType = "symbolmoney" });
        tableOptionsModelList.Add(new() { Field = "contractPriceUSDTotal", Header = "合同美元总价", FieldType = "symbolmoney" });
        tableOptionsModelList.Add(new() { Field = "launchDate", Header = "下单日期", FieldType = "date" });
        tableOptionsModelList.Add(new() { Field = "countryName", Header = "销往地区", FieldType = "text" });
        // The "boole" type makes the Excel export turn this value into 是/否.
        tableOptionsModelList.Add(new() { Field = "clearing", Header = "是否结算", FieldType = "boole" });
        preModel.HeaderData = tableOptionsModelList;
        preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(currentUserinfo, true);
        return preModel;
    }

    /// <summary>
    /// 下单明细统计报表 —— 数据集(用于列表展示)
    /// </summary>
    /// <param name="model">ModelList</param>
    /// <param name="orderProductPagedList">orderProductPagedList</param>
    /// <returns></returns>
    public virtual async Task<OrderItemsReportPagedListModel> PrepareOrderItemsReportPagedListModelAsync(OrderItemsReportPagedListModel model, IPagedList<OrderProduct> orderProductPagedList, bool forExcel = false)
    {
        // Only the default currency's code is used, as the label for the sums set at the end.
        var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();
        // These running totals are captured and updated by the local row builder, so they cover
        // only the items on this page.
        var salesQuantitySum = 0M;
        var netWeightTotalSum = 0M;
        var productCostTotalSum = 0M;
        var contractPriceTotalSum = 0M;

        #region 数据准备

        // Builds one row dictionary for an order product. It loads the item's order, that order's
        // contract and the item's key/value records, then looks up names for the related user,
        // customer, category, supplier, currency and country.
        async ValueTask<Dictionary<string, object>> fun(OrderProduct x)
        {
            var order = await _orderService.GetEntityByIdAsync(x.OrderId);
            var contract = await _contractService.GetEntityByIdAsync(order.ContractId);
            // Attribute columns below take the first record with the matching key; a missing key
            // leaves null, which the export turns into the placeholder.
            var records = (await _orderProductRecordService.GetPagedListAsync(x.Id)).ToList();
            var rate = contract.Rate;
            var productCost = x.ProductCost;
            var contractPrice = x.ContractPrice;
            // The net weight total is left unrounded. The money totals are rounded to 4 decimal
            // places.
            var netWeightTotal = x.NetWeight * x.SalesQuantity;
            var productCostTotal = Convert.ToDecimal(Math.Round((productCost * x.SalesQuantity), 4));
            var contractPriceTotal = Convert.ToDecimal(Math.Round((contractPrice * x.SalesQuantity), 4));
            // USD amounts divide the unit price by the contract rate before multiplying: a
            // contract price of 70 at rate 7 for quantity 3 gives 10 × 3 = 30.
            var productCostUSDTotal = Convert.ToDecimal(Math.Round((productCost / rate) * x.SalesQuantity, 4));
            var contractPriceUSDTotal = Convert.ToDecimal(Math.Round((contractPrice / rate) * x.SalesQuantity, 4));
            // Only quantity, net weight, cost total and contract total are summed; the USD totals
            // are not.
            salesQuantitySum += x.SalesQuantity;
            netWeightTotalSum += netWeightTotal;
            productCostTotalSum += productCostTotal;
            contractPriceTotalSum += contractPriceTotal;

            var columnData = new Dictionary<string, object>();
            // The salesperson is the contract's user, not a user on the order product.
            columnData["salesName"] = await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId).GetAsync(m => m.Realname);
            if (forExcel)
            {
                // Keys set only when forExcel is true match the columns the pre-model adds with
                // the same flag.
                columnData["contractNo"] = contract.ContractNo;
            }
            columnData["contractBatch"] = contract.ContractBatch;
            if (forExcel)
            {
                columnData["customerName"] = await _customerService.GetEntityByIdAsync(contract.CustomerId).GetAsync(m => m.CustomerName);
            }
            columnData["productCategoryName"] = await _productCategoryService.GetEntityByIdAsync(x.ProductCategoryId).GetAsync(m => m?.Name);
            columnData["productNo"] = x.ProductNo;
            columnData["product_model"] = records.Find(r => r.Key == "product_model")?.Value;
            columnData["upbattery"] = records.Find(r => r.Key == "upbattery")?.Value;
            columnData["shellconfig"] = records.Find(r => r.Key == "shellconfig")?.Value;
            columnData["product_battery_type"] = records.Find(r => r.Key == "product_battery_type")?.Value;
            columnData["supplierName"] = await _supplierService.GetEntityByIdAsync(x.SupplierId).GetAsync(m => m?.SupplierName);
            columnData["salesQuantity"] = x.SalesQuantity;
            columnData["netWeight"] = x.NetWeight;
            columnData["netWeightTotal"] = netWeightTotal;
            if (forExcel)
            {
                columnData["currencyCode"] = await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode);
                columnData["rate"] = contract.Rate;
            }
            columnData["productCost"] = x.ProductCost;
            columnData["productCostTotal"] = productCostTotal;
            columnData["contractPrice"] = x.ContractPrice;
            columnData["contractPriceTotal"] = contractPriceTotal;
            columnData["productCostUSDTotal"] = productCostUSDTotal;
            columnData["contractPriceUSDTotal"] = contractPriceUSDTotal;
            // The contract's UTC start date is converted to local time and shown as yyyy-MM-dd; a
            // null date stays null.
            columnData["launchDate"] = CommonHelper.UtcDateTimeToToLocalTime(contract.ExecutionStartDateUtc)?.ToString("yyyy-MM-dd");
            columnData["countryName"] = (await _countryService.GetEntityByIdAsync(contract.CountryId).GetAsync(m => m?.CountryName)).ToPlaceHolderString("-");
            columnData["clearing"] = contract.Clearing;
            return columnData;
        }
        #endregion
        // Rows are built in page order and materialized as a List, which is the shape the export's
        // cast expects. The sums are complete only after this await.
        var tableOptionsModelList = (await orderProductPagedList.SelectAwait(fun).ToListAsync()).AsEnumerable();
        model.DataSource = tableOptionsModelList;
        // Paging is loaded from the same paged list the rows came from, so the rows and the paging
        // describe one page.
        model.LoadPagedList(orderProductPagedList);

        model.SalesQuantitySum = salesQuantitySum;
        model.NetWeightTotalSum = netWeightTotalSum;
        model.ProductCostTotalSum = productCostTotalSum;
        model.ContractPriceTotalSum = contractPriceTotalSum;
        model.CurrencyCode = defaultCurrency.CurrencyCode;
        return model;
    }

    /// <summary>
    /// 导出下单明细统计表
    /// </summary>
    /// <param name="model">下单产品数据集</param>
    /// <returns>Excel文件路径</returns>
    public virtual async Task<string> ExportOrderItemsReportToExcelAsync(OrderItemsReportPagedListModel model)
    {
        //Excel中的字段配置信息
        var preModel = await PrepareOrderItemsReportListPreModelAsync(new(), true);

        //文件名
        var fileName = $"下单明细明细统计报表_{DateTime.Now.ToString("yyMMddHHmmssff")}.xlsx";

        // The Excel configuration here has 25 columns, so 23 are inserted into the two-column
        // template.
        var columnLength = preModel.HeaderData.Count();

        if (columnLength < 2)
        {
            return "";
        }

        // 获取数据
        var dataList = (List<Dictionary<string, object>>)model.DataSource;
        // This uses the same template as the shipment export, so both reports share the layout
        // described there.
        string filePath = CommonHelper.DefaultFileProvider.MapPath("~/uploadfile/template/report.xlsx");

        var newFilePath = CommonHelper.DefaultFileProvider.MapPath($"~/uploadfile/temp/{fileName}");

        if (File.Exists(newFilePath))
        {
            File.Delete(newFilePath);
        }

        //空值默认填充 - “None”
        var defaultIsEmptyString = await _localizationService.GetResourceAsync("common.exportExcel.None");


        // Opening the template by path means concurrent exports each get their own in-memory copy.
        // Each copy is saved under its own timestamped name.
        using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage(new FileInfo(filePath)))
        {
            OfficeOpenXml.ExcelWorksheet worksheet = package.Workbook.Worksheets[0];

            if (columnLength > 2)
            {
                worksheet.InsertColumn(2, columnLength - 2, 2);
            }
            if (dataList.Count > 1)
            {
                // With 50 order rows, 49 rows are inserted at row 3, so data occupies rows 3 to
                // 52.
                worksheet.InsertRow(3, dataList.Count - 1, 3);
            }
            var colIndex = 1;
            foreach (var item in preModel.HeaderData)
            {
                worksheet.Cells[2, colIndex].Value = item.Header;
                colIndex++;
            }
            var rowIndex = 3;

            foreach (var order in dataList)
            {
                //写入数据
                colIndex = 1;
                foreach (var item in preModel.HeaderData)
                {
                    // Numeric and money fields are written as the raw objects from the row
                    // dictionary, so Excel receives numbers rather than text. Empty values get the
                    // placeholder.
                    var val = order.TryGetValue(item.Field, out var value) && !string.IsNullOrEmpty(value?.ToString()) ? value : defaultIsEmptyString;
                    if (item.FieldType == "boole")
                    {
                        // The clearing column is the only "boole" column in this configuration.
                        val = val.ToString().ToLower() == "true" ? "是" : "否";
                    }
                    worksheet.Cells[rowIndex, colIndex].Value = val;
                    worksheet.Row(rowIndex).Height = 24;
                    colIndex++;
                }
                rowIndex++;
            }
            //写入表头
            worksheet.Cells[1, 1].Value = "下单明细统计报表";

            var minWidth = 6;
            var maxWidth = 50;
            if (columnLength < 5)
            {
                // This configuration always has more than four columns, so the minimum width stays
                // 6 here.
                minWidth = 84 / columnLength;
            }
            worksheet.Cells.AutoFitColumns(minWidth, maxWidth);

            package.SaveAs(new FileInfo(newFilePath));
        }

        // The caller gets a relative URL under the temp folder, and the file stays there after the
        // call.
        return $"/uploadfile/temp/{fileName}";
    }
    #endregion

    #region 应收账款统计表
    /// <summary>
    /// 应收账款统计表 —— 预备Model(用于列配置Modal)
    /// </summary>
    /// <param name="preModel">预备Model</param>
    /// <returns></returns>
    public virtual async Task<ReceivableReportListPreModel> PrepareReceivableReportListPreModelAsync(ReceivableReportListPreModel preModel)
    {
        // This pre-model defines no header columns; it only supplies the salesperson select list
        // for the current user.
        var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();

        // Passing true matches the flag used for the order-item pre-model, so both reports offer
        // the same user list for the same user.
        preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(currentUserinfo, true);
        return preModel;
    }

    #endregion
    #endregion
}
