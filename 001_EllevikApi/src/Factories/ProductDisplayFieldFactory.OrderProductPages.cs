/*
 * Turns one page of order products into a list of key-value rows for display. The set of columns
 * depends on the product category's flags and its configured display fields. The order, contract,
 * category parameters, display-field definitions and the customer's products are loaded once. Each
 * order product then gets its own lookups for records, product, category, currency, pallet type
 * and supplier. The rows are stored on the model together with the page list.
 */
using Ellevik.Api.Framework;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Utility;
using Ellevik.Services.Customers;
using Ellevik.Services.Orders;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories
{
    /// <summary>
    /// 订单产品显示字段
    /// </summary>
    public partial class ProductDisplayFieldFactory : IProductDisplayFieldFactory
    {
        /// <summary>
        /// Fills model.DataSource with one dictionary per order product, keyed by column name, and
        /// returns the same model instance.
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(ProductDisplayFieldPagedListModel model, IPagedList<OrderProduct> orderProductList, ProductDisplayFieldType productDisplayFieldType)
        {
            // An empty page returns the model untouched, so neither DataSource nor any paging data
            // is set on it.
            if (orderProductList.Count == 0)
            {
                return model;
            }

            var order = await _orderService.GetEntityByIdAsync(model.OrderId);
            var contract = await _contractService.GetEntityByIdAsync(order.ContractId);
            var productCategoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);
            var productDisplayFields = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);
            var orderProductBomsQuery = await _orderProductBomService.GetListAsync(orderProductList.Select(op => op.Id).ToArray());
            var orderProductBoms = orderProductBomsQuery.ToList();
            var customerProductsQuery = await _customerProductService.GetListByCustomerIdAsync(model.CustomerId);
            var customerProducts = customerProductsQuery.ToList();
            var dataSource = new List<Dictionary<string, object>>();

            foreach (var orderProduct in orderProductList)
            {
                // Requests page 0 with int.MaxValue as size so that all records of this order
                // product come back in one list, ready for the key lookups below.
                var orderProductRecordQuery = await _orderProductRecordService.GetPagedListAsync(orderProduct.Id, 0, int.MaxValue);
                var orderProductRecords = orderProductRecordQuery.ToList();
                var product = await _productService.GetEntityByIdAsync(orderProduct.ProductId);
                var row = new Dictionary<string, object>
                {
                    { "id", orderProduct.Id },
                    { "gid", (await _orderService.GetEntityByIdAsync(orderProduct.OrderId)).Gid.ToString("n") },
                    { "productNo", orderProduct.ProductNo }
                };

                var category = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
                row.Add("categoryName", category.Name);

                var currency = await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId);
                // The symbol always comes from the contract's currency, even when a cost column
                // later uses a different currency.
                row.Add("symbol", currency.CurrencyCode);

                if (productCategoryPara.ProductNameEnable)
                    row.Add("productName", orderProduct.ProductName);

                if (productCategoryPara.BrandEnable)
                    row.Add("brandName", orderProduct.BrandName);

                // Each display field's key is matched to the record with the same Key; when no
                // record matches, the value is null.
                foreach (var item in productDisplayFields)
                {
                    var orderProductRecord = orderProductRecords.Find(opr => opr.Key.Equals(item.Key));
                    var value = orderProductRecord?.Value.ToPlaceHolderString("-");
                    // A key already set above, such as productNo, keeps its earlier value, and the
                    // check stops Add from throwing on a duplicate key.
                    if (!row.ContainsKey(item.Key))
                        row.Add(item.Key, value);
                }

                var palletType = await _productCategoryAttributeValueService.GetEntityByIdAsync(orderProduct.PalletTypeId);
                row.Add("palletType", palletType?.Name.ToPlaceHolderString("-"));
                row.Add("palletSize", orderProduct.PalletSize);
                row.Add("palletQuantity", orderProduct.PalletQuantity);
                row.Add("palletNo", orderProduct.PalletNo);
                row.Add("palletDescription", orderProduct.PalletDescription);

                if (productCategoryPara.StockEnable)
                    row.Add("sku", productCategoryPara.Sku);

                if (productCategoryPara.SupplierEnable)
                {
                    var supplier = await _supplierService.GetEntityByIdAsync(orderProduct.SupplierId);
                    row.Add("supplierName", supplier?.SupplierName);
                }

                if (productCategoryPara.WeightEnable)
                    row.Add("weight", orderProduct.Weight.ToString("#0.###"));

                if (productCategoryPara.NetWeightEnable)
                    row.Add("netWeight", orderProduct.NetWeight.ToString("#0.###"));

                // "#0.##" rounds to two decimals, so 3.456 becomes "3.46".
                row.Add("salesQuantity", orderProduct.SalesQuantity.ToString("#0.##"));
                row.Add("shippedQuantity", orderProduct.ShippedQuantity.ToString("#0.##"));
                // Unlike the two quantities above, this value is left as a number and not
                // formatted; for example, 10 sold and 4 shipped gives 6.
                row.Add("unshippedQuantity", orderProduct.SalesQuantity - orderProduct.ShippedQuantity);

                if (productCategoryPara.ProductCostEnable)
                {
                    var productCost = orderProduct.ProductCost;
                    // Reuses the currency variable for the order's cost currency, which is safe
                    // only because "symbol" was already added.
                    currency = await _currencyService.GetCurrencyByIdAsync(order.CostCurrencyId);
                    row.Add("productCost", productCost.MoneyToString(false, currency.CurrencyCode, false));
                }

                if (productCategoryPara.PriceEnable)
                {
                    row.Add("contractPrice", orderProduct.ContractPrice);
                    // The amount is the unrounded product of price and quantity, so 2.50 × 4 gives
                    // 10.00.
                    row.Add("amount", orderProduct.ContractPrice * orderProduct.SalesQuantity);
                }

                // The status columns appear only when the customer has at least one customer
                // product.
                if (customerProducts.Count > 0)
                {
                    // The customer product that links the same product is used.
                    var customerProduct = customerProducts.Find(cp => cp.ProductId == orderProduct.ProductId);
                    // When no customer product matches, the row still gets status 0 and empty
                    // text, so all rows keep the same columns.
                    row.Add("customerProductStatusId", customerProduct?.CustomerProductStatusId ?? 0);
                    row.Add("customerProductStatusText", customerProduct?.CustomerProductStatus.GetDescription() ?? "");
                }

                dataSource.Add(row);
            }

            model.DataSource = dataSource;
            // Passes the original page list so the model can carry its paging alongside the rows.
            model.LoadPagedList(orderProductList);
            return model;
        }
    }
}
