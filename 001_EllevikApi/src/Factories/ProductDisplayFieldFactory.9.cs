/*
 * Builds the row data for two paged grids: supplier quotation price lines and order product lines.
 * Each method returns the model untouched for an empty page. Otherwise it loads the category
 * settings and display field list once. For each row it then builds a dictionary with fixed
 * columns, optional name and brand columns chosen by category flags, one column per display field
 * key, and price or quantity columns. Finally it assigns the rows to DataSource and loads paging
 * from the source list. Columns are added with Dictionary.Add, which throws on a repeated key;
 * only display field keys are guarded against repeats.
 */
using Ellevik.Api.Framework;
using Ellevik.Api.Models.Common;
using Ellevik.Api.Models.Orders;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Utility;
using Ellevik.Services.Brands;
using Ellevik.Services.Customers;
using Ellevik.Services.Directory;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Suppliers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories
{
    public partial class ProductDisplayFieldFactory : IProductDisplayFieldFactory
    {
        public async Task<SupplierProductPricePagedListModel> PreparePagedListModel(SupplierProductPricePagedListModel model, int supplierQuotationId, IPagedList<SupplierProductPrice> supplierProductPriceList, ProductDisplayFieldType productDisplayFieldType)
        {
            // An empty page returns the model as passed, with neither DataSource nor paging set.
            if (supplierProductPriceList.Count == 0)
            {
                return model;
            }

            var workingLanguage = await _languageService.GetWorkingLanguageAsync();

            // The quotation is read through model.SupplierQuotationId. Its ProductCategoryId
            // selects the category settings and display fields, and its CurrencyId formats every
            // price.
            var supplierQuotation = await _supplierQuotationService.GetEntityByIdAsync(model.SupplierQuotationId);

            // Product ids are collected so that display field values are fetched for the whole
            // page in one call.
            var productIds = supplierProductPriceList.Select(spp => { return spp.ProductId; }).ToArray();

            var productCategoryParaModel = await _productCategoryFactory.PrepareProductCategoryParaModelAsync(supplierQuotation.ProductCategoryId);
            var productDisplayFieldList = await _productDisplayFieldService.GetListAsync(supplierQuotation.ProductCategoryId, productDisplayFieldType);
            var productDisplayFieldValueList = (await _productDisplayFieldFactory.PrepareProductDisplayFieldValueListAsync(supplierQuotation.ProductCategoryId, productIds, productDisplayFieldType)).ToList();

            var dataSource = new List<Dictionary<string, object>>();
            foreach (var supplierProductPrice in supplierProductPriceList)
            {
                // Each row makes its own lookups for the product, its field records in the working
                // language, and its category name.
                var product = await _productService.GetEntityByIdAsync(supplierProductPrice.ProductId);
                var productFieldRecordList = (await _productFieldRecordService.GetListAsync(product.Id, workingLanguage.Id)).ToList();

                var record = new Dictionary<string, object>()
                { { "id", supplierProductPrice.Id }, { "productNo", product.ProductNo }, { "categoryName", (await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId)).Name } };

                Dictionary<string, object> productRecord = record;
                record = null;
                if (productCategoryParaModel.ProductNameEnable)
                {
                    productRecord.Add("productName", product.ProductName);
                }
                if (productCategoryParaModel.BrandEnable)
                {
                    record = productRecord;
                    // With the null-conditional, a missing brand still adds the brandName column,
                    // with a null value.
                    record.Add("brandName", (await _brandService.GetEntityByIdAsync(product.BrandId))?.BrandName.ToPlaceHolderString());
                }
                foreach (var item in productDisplayFieldList)
                {
                    // Find takes the first record with a matching key. With display fields "color"
                    // and "size" and only a color record, "size" is stored as null.
                    var productFieldRecord = productFieldRecordList.Find(pfr => { return pfr.Key.Equals(item.Key); });
                    var value = productFieldRecord?.Value.ToPlaceHolderString();
                    // Keys already present are skipped. For example, a display field keyed
                    // "productName" keeps the product name when that column is enabled.
                    if (!productRecord.ContainsKey(item.Key))
                    {
                        productRecord.Add(item.Key, value);
                    }
                }
                record = productRecord;
                // The price becomes text tagged with the quotation's currency code, and the
                // currency is looked up again for each row.
                record.Add("price", supplierProductPrice.Price.MoneyToString(currencyCode: (await _currencyService.GetCurrencyByIdAsync(supplierQuotation.CurrencyId)).CurrencyCode));

                dataSource.Add(productRecord);
            }

            model.DataSource = dataSource;
            // Paging information comes from the source list, so the grid pages match the query
            // even though rows are dictionaries.
            model.LoadPagedList(supplierProductPriceList);

            return model;
        }

        public async Task<ProductDisplayFieldPagedListModel> PreparePagedListModel(ProductDisplayFieldPagedListModel model, IPagedList<OrderProduct> orderProductList, ProductDisplayFieldType productDisplayFieldType)
        {
            if (orderProductList.Count == 0)
            {
                return model;
            }

            var order = await _orderService.GetEntityByIdAsync(model.OrderId);

            var productCategoryParaModel = await _productCategoryFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);
            var productDisplayFieldList = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);
            var orderProductBomList = (await _orderProductBomService.GetListAsync(orderProductList.Select(op => { return op.Id; }).ToArray())).ToList();
            var customerProductList = (await _customerProductService.GetListByCustomerIdAsync(model.CustomerId)).ToList();

            var dataSource = new List<Dictionary<string, object>>();
            foreach (var orderProduct in orderProductList)
            {
                // Page 0 with size int.MaxValue fetches every record of the order line in one
                // page.
                var pagedList = await _orderProductRecordService.GetPagedListAsync(orderProduct.Id, 0, int.MaxValue, false, false);
                var orderProductRecordList = pagedList.ToList();
                var product = await _productService.GetEntityByIdAsync(orderProduct.ProductId);

                var record = new Dictionary<string, object>() { { "id", orderProduct.Id } };

                Dictionary<string, object> orderProductRecord = record;
                record = null;
                // The gid uses the "n" format, which for a Guid gives 32 digits without hyphens.
                // The order is reloaded for each line.
                orderProductRecord.Add("gid", (await _orderService.GetEntityByIdAsync(orderProduct.OrderId)).Gid.ToString("n"));
                orderProductRecord.Add("productNo", orderProduct.ProductNo);
                // Name and brand come from the order line's own fields, not from the product
                // entity as in the supplier method.
                if (productCategoryParaModel.ProductNameEnable)
                {
                    orderProductRecord.Add("productName", orderProduct.ProductName);
                }
                if (productCategoryParaModel.BrandEnable)
                {
                    orderProductRecord.Add("brandName", orderProduct.BrandName);
                }
                foreach (var item in productDisplayFieldList)
                {
                    var orderProductRecord2 = orderProductRecordList.Find(opr => { return opr.Key.Equals(item.Key); });
                    var value = orderProductRecord2?.Value.ToPlaceHolderString();
                    if (!orderProductRecord.ContainsKey(item.Key))
                    {
                        orderProductRecord.Add(item.Key, value);
                    }
                }
                if (productCategoryParaModel.StockEnable)
                {
                    // The sku comes from the category settings, so every row gets the same value.
                    orderProductRecord.Add("sku", productCategoryParaModel.Sku);
                }
                // Both columns start at sales minus shipped quantity. For example, 10 sold and 4
                // shipped gives 6 in each.
                orderProductRecord.Add("unshippedQuantity", (orderProduct.SalesQuantity - orderProduct.ShippedQuantity));
                orderProductRecord.Add("quantity", (orderProduct.SalesQuantity - orderProduct.ShippedQuantity));

                dataSource.Add(orderProductRecord);
            }

            model.DataSource = dataSource;
            model.LoadPagedList(orderProductList);

            return model;
        }
    }
}
