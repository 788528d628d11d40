/*
 * Builds one report row for an order line as a string-keyed dictionary. It loads the order, its
 * contract and the product, then looks up display names for the salesperson, customer, category,
 * currency and country. While building the row it adds the line's quantity, weight, converted cost
 * and converted price to running sum fields on the factory, so each call changes shared state.
 * When the forExcel flag is set, it also loads the line's attribute records and adds selected
 * attribute values and the clearing flag.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Utility;
using Ellevik.Services;
using System.Threading.Tasks;
using System;
using System.Linq;
using System.Collections.Generic;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Api.Factories.Reports
{
    public partial class ReportModelFactory : IReportModelFactory
    {
        private async ValueTask<Dictionary<string, object>> PreparMapDataAsync(OrderProduct orderProduct)
        {
            // The order is loaded first because the contract id used in the next lookup comes from
            // it.
            var order = await _orderService.GetEntityByIdAsync(orderProduct.OrderId);
            var contract = await _contractService.GetEntityByIdAsync(order.ContractId);
            var product = await _productService.GetEntityByIdAsync(orderProduct.ProductId);

            // These fields belong to the whole partial class, so the sums cover every row prepared
            // since the fields were last set.
            this.salesQuantitySum += orderProduct.SalesQuantity;
            this.netWeightTotalSum += orderProduct.NetWeight * orderProduct.SalesQuantity;

            // Cost is converted by the order's cost currency rate and then by the contract rate,
            // and each line is rounded before it is added. For example, cost 2.5, rate 7, contract
            // rate 0.14 and quantity 3 give 7.35.
            this.productCostTotalSum += Math.Round(orderProduct.ProductCost * order.CostCurrencyRate * contract.Rate * orderProduct.SalesQuantity, 2);
            this.contractPriceTotalSum += Math.Round(orderProduct.DiscountPrice * contract.Rate * orderProduct.SalesQuantity, 2);

            var obj = new Dictionary<string, object>
            {
                { "gid",contract.Gid.ToString("N")},
                {
                    "salesName", await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId).GetAsync(m=>m.Realname) }
            };

            obj.Add("contractNo", contract.ContractNo);
            obj.Add("contractBatch", contract.ContractBatch);

            obj.Add("customerName", await _customerService.GetEntityByIdAsync(contract.CustomerId).GetAsync(m => m.CustomerName));

            obj.Add("productCategoryName", await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId).GetAsync(m=>m.Name));
            obj.Add("productNo", orderProduct.ProductNo);
            obj.Add("salesQuantity", orderProduct.SalesQuantity);

            obj.Add("netWeight", orderProduct.NetWeight);
            // Row totals here are neither converted nor rounded, unlike the running sums above.
            obj.Add("netWeightTotal", orderProduct.NetWeight * orderProduct.SalesQuantity);

            obj.Add("productCost", orderProduct.ProductCost);
            obj.Add("productCostTotal", orderProduct.ProductCost * orderProduct.SalesQuantity);
            obj.Add("contractPrice", orderProduct.DiscountPrice);
            obj.Add("contractPriceTotal", orderProduct.DiscountPrice * orderProduct.SalesQuantity);

            // Uses the same formula as the running cost sum, so each row's converted total matches
            // what that sum received for the line.
            obj.Add("productCostUSDTotal", Math.Round(orderProduct.ProductCost * order.CostCurrencyRate * contract.Rate * orderProduct.SalesQuantity, 2));
            obj.Add("contractPriceUSDTotal", Math.Round(orderProduct.DiscountPrice * orderProduct.SalesQuantity * contract.Rate, 2));

            obj.Add("symbol", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode));
            obj.Add("currencyCode", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode));

            obj.Add("rate", contract.Rate);

            obj.Add("supplierName", 0);
            // The null-conditional call stores null instead of a date string when the conversion
            // yields null.
            obj.Add("launchDate", CommonHelper.UtcDateTimeToToLocalTime(contract.ExecutionStartDateUtc)?.ToString("yyyy/MM/dd"));
            obj.Add("countryName", (await _countryService.GetEntityByIdAsync(contract.CountryId).GetAsync(m=>m?.CountryName)).ToPlaceHolderString("-"));

            // Both names refer to the same dictionary, so entries added below also appear in obj.
            var mapDatas = obj;

            //查询导出excel的明细
            if (forExcel)
            {
                //产品的属性列表
                var productAttdrList = (await _orderProductRecordService.GetPagedListAsync(orderProduct.Id, 0, int.MaxValue, false, false)).ToList();

                // If no record has this key, Find returns null and the null-conditional call skips
                // the rest of the expression, so the entry is null rather than the placeholder.
                mapDatas.Add("product_model", productAttdrList.Find(opr => opr.Key.Equals("product_model"))?.Value.ToPlaceHolderString("-"));
                mapDatas.Add("upbattery", productAttdrList.Find(opr => opr.Key.Equals("upbattery"))?.Value.ToPlaceHolderString("-"));
                mapDatas.Add("shellconfig", productAttdrList.Find(opr => opr.Key.Equals("shellconfig"))?.Value.ToPlaceHolderString("-"));
                mapDatas.Add("product_battery_type", productAttdrList.Find(opr => opr.Key.Equals("product_battery_type"))?.Value.ToPlaceHolderString("-"));
                // A contract counts as settled once its settlement has been cleared.
                mapDatas.Add("clearing", contract.Clearing ? "是" : "否");

            }

            return mapDatas;
        }
    }
}
