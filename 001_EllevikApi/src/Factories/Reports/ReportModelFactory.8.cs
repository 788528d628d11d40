/*
 * Builds one report row per shipped container product and keeps running report totals while doing
 * so. The row's ids are followed in a chain: the order product leads to its order, which leads to
 * its contract, and the product and logistics records are loaded as well. Each call adds its
 * quantities and amounts to the class's shared sum fields, and nothing here resets them, so totals
 * cover every row built since they were last cleared. The shared forExcel flag decides whether
 * spreadsheet-only columns are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Exceptions;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finances;
using Ellevik.Core.Domain.Forwarder;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.PayrollManagement;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Security;
using Ellevik.Core.Utility;
using Microsoft.AspNetCore.Mvc;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Ellevik.Api.Factories.Reports;
#region MyRegion

public partial class ReportModelFactory
{
    #region 物流柜已出货产品明细表

    public async ValueTask<Dictionary<string, object>> LogisticsContainerProduct(Ellevik.Core.Domain.Shipments.LogisticsContainerProduct logisticsContainerProduct)
    {
        // These lookups run one after another because each id comes from the entity loaded just
        // before it.
        var orderProduct = await orderProductRepository.GetEntityByIdAsync(logisticsContainerProduct.OrderProductId);
        var order = await orderRepository.GetEntityByIdAsync(orderProduct.OrderId);
        var contract = await contractRepository.GetEntityByIdAsync(order.ContractId);
        var product = await productRepository.GetEntityByIdAsync(orderProduct.ProductId);
        var logistics = await logisticsRepository.GetEntityByIdAsync(logisticsContainerProduct.LogisticsId);
        // The running sums grow on every call, so building the same row twice counts it twice.
        shippedQuantitySum += logisticsContainerProduct.ShippedQuantity;
        // Net weight is per unit, so it is multiplied by the shipped quantity. For example, 2.5
        // per unit times 4 shipped adds 10.
        netWeightTotalSum += orderProduct.NetWeight * logisticsContainerProduct.ShippedQuantity;
        //成本转美金
        productCostTotalSum += Math.Round(orderProduct.ProductCost * order.CostCurrencyRate * contract.Rate * logisticsContainerProduct.ShippedQuantity, 2);
        //账本价转美金、合同价在建的时候就转为美金币可以直接使用
        contractPriceTotalSum += Math.Round(orderProduct.DiscountPrice * contract.Rate * logisticsContainerProduct.ShippedQuantity, 2);
        // The plain productCostTotal and contractPriceTotal keep the contract's own currency and
        // are not rounded, unlike the USD columns. Each USD value is rounded to 2 places with
        // round-half-to-even before it is added to the sums. For example, a cost of 10 with
        // CostCurrencyRate 0.14, Rate 1 and 3 shipped gives 4.20, and a raw 0.125 becomes 0.12.
        // The gid uses the "N" format, which is 32 hex digits without hyphens. loadingDate is
        // converted from UTC to local time and stays null when there is no date.
        var dictionary = new Dictionary<string, object>
        {
            { "gid", contract.Gid.ToString("N") },
            { "salesName", await userinfoService.GetUserinfoByIdAsync(contract.UserinfoId).GetAsync(m => m.Realname) },
            { "contractNo", contract.ContractNo },
            { "contractBatch", contract.ContractBatch },
            { "customerName", await customerService.GetEntityByIdAsync(contract.CustomerId).GetAsync(m => m.CustomerName) },
            { "productCategoryName", await productCategoryService.GetEntityByIdAsync(product.ProductCategoryId).GetAsync(m => m.Name) },
            { "productNo", orderProduct.ProductNo },
            { "shippedQuantity", logisticsContainerProduct.ShippedQuantity },
            { "netWeight", orderProduct.NetWeight },
            { "netWeightTotal", orderProduct.NetWeight * logisticsContainerProduct.ShippedQuantity },
            { "productCost", orderProduct.ProductCost },
            { "productCostTotal", orderProduct.ProductCost * logisticsContainerProduct.ShippedQuantity },
            { "contractPrice", orderProduct.DiscountPrice },
            { "contractPriceTotal", orderProduct.DiscountPrice * logisticsContainerProduct.ShippedQuantity },
            { "productCostUSDTotal", Math.Round(orderProduct.ProductCost * order.CostCurrencyRate * contract.Rate * logisticsContainerProduct.ShippedQuantity, 2) },
            { "contractPriceUSDTotal", Math.Round(orderProduct.DiscountPrice * logisticsContainerProduct.ShippedQuantity * contract.Rate, 2) },
            { "symbol", await currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode) },
            { "currencyCode", await currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode) },
            { "rate", contract.Rate },
            { "supplierName", 0 },
            { "loadingDate", Core.CommonHelper.UtcDateTimeToToLocalTime(logistics.LoadingDate)?.ToString("yyyy/MM/dd") },
            { "countryName", (await countryRepository.GetEntityByIdAsync(contract.CountryId).GetAsync(m => m?.CountryName)).ToPlaceHolderString("-") },
        };
        // Extra columns are added only when the row is built for the spreadsheet export.
        if (forExcel)
        {
            // Page 0 with size int.MaxValue loads all of this order product's records in one call,
            // so keys can be matched in memory.
            var orderProductRecords = (await orderProductRecordRepository.GetPagedListAsync(orderProduct.Id, 0, int.MaxValue, false, false)).ToList();
            // Find takes the first record with the key. If no record has the key, the ?. leaves
            // the column null rather than "-".
            dictionary.Add("product_model", orderProductRecords.Find(opr => opr.Key.Equals("product_model"))?.Value.ToPlaceHolderString("-"));
            dictionary.Add("upbattery", orderProductRecords.Find(opr => opr.Key.Equals("upbattery"))?.Value.ToPlaceHolderString("-"));
            dictionary.Add("shellconfig", orderProductRecords.Find(opr => opr.Key.Equals("shellconfig"))?.Value.ToPlaceHolderString("-"));
            dictionary.Add("product_battery_type", orderProductRecords.Find(opr => opr.Key.Equals("product_battery_type"))?.Value.ToPlaceHolderString("-"));
            // A contract counts as settled once its settlement has been cleared, as in the order report.
            dictionary.Add("clearing", contract.Clearing ? "是" : "否");
        }

        // The caller receives the row, while the totals stay in the shared fields.
        return dictionary;
    }

    #endregion
}
#endregion
