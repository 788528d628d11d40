/*
 * Builds paged product tables whose rows are string-keyed dictionaries, so the set of columns can
 * follow a product category's configured display fields. Each overload starts from a different
 * source: a supplier's products, an order's products, or order products missing a take-stock
 * receipt. Each one queries one page of rows and stops early when that page is empty. Otherwise it
 * fetches the category parameters and display-field list once and adds fixed columns per row: id,
 * productGuid, productNo, the category name, and productName and brandName when the parameters
 * enable them. It then adds one column per display field, and the take-stock overload also adds
 * price columns from customer price tiers or BOM data.
 */
using Ellevik.Api.Extensions;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Utility;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Services.Common;
using Ellevik.Services.Products;
using Ellevik.Services.Sells;
using Ellevik.Services.ViewProductDisplayFields;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories
{
    public partial class ProductDisplayFieldFactory : IProductDisplayFieldFactory
    {
        #region 產品單
        /// <summary>
        /// Supplier-product table: display-field values come from per-product field records in the
        /// current working language, not from order-level records.
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(SupplierProductSearchModel supplierProductSearchModel, ProductDisplayFieldType productDisplayFieldType)
        {
            // The model is built before the query, and its ProductCategoryId chooses both the
            // category parameters and the display-field list used for every row below.
            var model = supplierProductSearchModel.ToBasePagedListModel<ProductDisplayFieldPagedListModel, SupplierProduct, SupplierProductSearchModel>();

            var supplierProductList = await _supplierProductService.GetListAsync(supplierProductSearchModel.SupplierId,
                supplierProductSearchModel.IsActive,
                supplierProductSearchModel.CategoryId,
                supplierProductSearchModel.ProductId,
                supplierProductSearchModel.ProductName,
                productDisplayFieldType,
                supplierProductSearchModel.Page,
                supplierProductSearchModel.PageSize,
                supplierProductSearchModel.OrderBy,
                supplierProductSearchModel.CultureName);

            // On an empty page the model is returned as created: DataSource stays unset and
            // LoadPagedList is not called.
            if (supplierProductList.Count > 0)
            {
                // Fetched once and reused for every row's field-record lookup.
                var workingLanguage = await _workContext.GetWorkingLanguageAsync();

                var productIdArray = supplierProductList.Select(p => p.ProductId).ToArray();

                var productCategoryParaModel = await _productCategoryFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);

                // This list fixes the dynamic columns; its order sets the order in which keys are
                // added to each row dictionary.
                var productDisplayFieldList = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);

                var productDisplayFieldValueList = await _productDisplayFieldValueFactory.PrepareProductDisplayFieldValueListAsync(model.ProductCategoryId, productIdArray, productDisplayFieldType);

                var productValueList = productDisplayFieldValueList.ToList();

                var dynamicList = new List<Dictionary<string, object>>();

                // Each row makes its own awaited lookups for the product, its field records, its
                // category and, when enabled, its brand.
                foreach (var item in supplierProductList)
                {
                    // The product is dereferenced without a null check, so every supplier product
                    // must point at an existing product.
                    var product = await _productService.GetEntityByIdAsync(item.ProductId);

                    // Materialized with ToList so that List.Find can be used per display field
                    // below.
                    var productFieldRecordList = (await _productFieldRecordService.GetListAsync(product.Id, workingLanguage.Id)).ToList();

                    var dynamicObject = new Dictionary<string, object>();

                    dynamicObject.Add("id", item.Id); //供應商產品Id，需提供給前端作為詳細視窗參數集註用
                    // The "n" format writes the Guid as 32 hex digits without hyphens.
                    dynamicObject.Add("productGuid", product.Gid.ToString("n"));
                    dynamicObject.Add("productNo", product.ProductNo);

                    var productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);

                    dynamicObject.Add("productCategoryName", productCategory.Name);
                    // Category parameters decide whether the optional name and brand columns exist
                    // at all; when disabled, the key is absent rather than empty.
                    if (productCategoryParaModel.ProductNameEnable)
                    {
                        dynamicObject.Add("productName", product.ProductName);
                    }

                    if (productCategoryParaModel.BrandEnable)
                    {
                        var brand = await _brandService.GetEntityByIdAsync(product.BrandId);

                        // A missing brand stores null, because the null-conditional operator skips
                        // ToPlaceHolderString.
                        dynamicObject.Add("brandName", brand?.BrandName.ToPlaceHolderString());
                    }

                    foreach (var item2 in productDisplayFieldList)
                    {
                        // Find returns the first record whose key matches case-sensitively, or
                        // null, in which case the stored value is null.
                        var productFieldRecord = productFieldRecordList.Find(pfr => pfr.Key.Equals(item2.Key));

                        string productFieldRecordValue = productFieldRecord?.Value.ToPlaceHolderString();

                        // Dictionary.Add throws on a duplicate key. This guard keeps fixed columns
                        // such as productName and lets the first of any repeated display-field
                        // keys win.
                        if (!dynamicObject.ContainsKey(item2.Key))
                        {
                            dynamicObject.Add(item2.Key, productFieldRecordValue);
                        }
                    }

                    dynamicList.Add(dynamicObject);
                }

                model.DataSource = dynamicList;
                // The queried page itself is handed to the model, together with the row
                // dictionaries built from it.
                model.LoadPagedList(supplierProductList);
            }
            return model;
        }
        #endregion

        #region 訂單產品單
        /// <summary>
        /// Order-product table: display-field values come from order-level records shared by the
        /// whole order and are matched to each row by product id.
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(OrderProductSearchModel orderProductSearchModel, ProductDisplayFieldType productDisplayFieldType)
        {
            var model = orderProductSearchModel.ToBasePagedListModel<ProductDisplayFieldPagedListModel, OrderProduct, OrderProductSearchModel>();

            var orderProductList = await _orderProductService.GetListAsync(orderProductSearchModel.OrderId,
                orderProductSearchModel.SupplierId,
                orderProductSearchModel.CategoryId,
                orderProductSearchModel.ProductId,
                orderProductSearchModel.ProductName,
                productDisplayFieldType,
                orderProductSearchModel.Page,
                orderProductSearchModel.PageSize,
                orderProductSearchModel.OrderBy,
                orderProductSearchModel.CultureName);

            if (orderProductList.Count > 0)
            {
                // Order and contract are dereferenced without checks, so OrderId must name an
                // existing order that has a contract.
                var order = await _orderService.GetEntityByIdAsync(orderProductSearchModel.OrderId);

                var contract = await _contractService.GetEntityByIdAsync(order.ContractId);

                var productCategoryParaModel = await _productCategoryFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);

                var productDisplayFieldList = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);

                var productValueList = await _orderProductBomService.GetProductBomListAsync(order.Id);

                // One list for the whole order and category, fetched once and filtered per row and
                // field in the loop.
                var orderDisplayFieldRecordList = await _orderDisplayFieldRecordService.GetListAsync(model.ProductCategoryId, orderProductSearchModel.OrderId);

                var customerProductList = await _customerProductService.GetListAsync(contract.CustomerId, null, null, order.WorkingLanguageId);

                var dynamicList = new List<Dictionary<string, object>>();

                foreach (var item in orderProductList)
                {
                    // Each order product's records are read in that order product's own working
                    // language, limited by the search page size.
                    var orderProductRecordList = await _orderProductRecordService.GetList(item.Id, item.WorkingLanguageId, orderProductSearchModel.PageSize);

                    orderProductRecordList.First();

                    var orderProductRecordSetList = await _orderProductRecordService.GetPagesEntityList(item.Id, item.WorkingLanguageId);

                    var product = await _productService.GetEntityByIdAsync(item.ProductId);

                    var dynamicObject = new Dictionary<string, object>();

                    dynamicObject.Add("id", item.Id); //訂單產品Id，需提供給前端作為詳細視窗參數集註用
                    dynamicObject.Add("productGuid", product.Gid.ToString("n"));
                    dynamicObject.Add("productNo", product.ProductNo);

                    var productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);

                    // The attribute value may be missing; that case is handled just below.
                    var productCategoryAttributeValue = await _productCategoryAttributeValueService.GetEntityByIdAsync(product.ProductCategoryAttributeValueId);

                    // For an attribute named Large this yields " (Large)" with a leading space,
                    // ready to append to the category name; with no attribute value it is empty.
                    var productCategoryAttributeDisplayName = productCategoryAttributeValue != null ? $" ({productCategoryAttributeValue.Name})" : string.Empty;

                    dynamicObject.Add("productCategoryName", productCategory.Name); //根目录类别名称

                    dynamicObject.Add("productCategoryAttributeDisplayName", productCategoryAttributeDisplayName); //子目录类别名称

                    if (productCategoryParaModel.ProductNameEnable)
                    {
                        dynamicObject.Add("productName", product.ProductName);
                    }

                    if (productCategoryParaModel.BrandEnable)
                    {
                        var brand = await _brandService.GetEntityByIdAsync(product.BrandId);

                        dynamicObject.Add("brandName", brand?.BrandName.ToPlaceHolderString());
                    }
                    foreach (var item2 in productDisplayFieldList)
                    {
                        // Both key and product id must match, because the order-level list holds
                        // values for every product in the order.
                        string productFieldRecordValue = orderDisplayFieldRecordList
                            .Find(pfr => pfr.Key.Equals(item2.Key) && pfr.ProductId.Equals(product.Id))?.Value.ToPlaceHolderString();

                        // A field keyed hscode in any letter case, such as "HsCode", always takes
                        // the product's own HsCode and overrides any order record.
                        if (item2.Key.Equals("hscode", System.StringComparison.OrdinalIgnoreCase))
                        {
                            productFieldRecordValue = product.HsCode;
                        }

                        if (!dynamicObject.ContainsKey(item2.Key))
                        {
                            // The value, null when no record matched, is passed through
                            // ToPlaceHolderString here before storing.
                            dynamicObject.Add(item2.Key, productFieldRecordValue.ToPlaceHolderString());
                        }
                    }

                    dynamicList.Add(dynamicObject);
                }

                model.DataSource = dynamicList;
                model.LoadPagedList(orderProductList);
            }
            return model;
        }

        /// <summary>
        /// Take-stock table: same row layout as the order-product table, plus price and jsonPrice
        /// columns from the record amount, customer price tiers or BOM data.
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(SellPurchaseOrderTakeStockSearchModel sellPurchaseOrderTakeStockSearchModel, ProductDisplayFieldType productDisplayFieldType)
        {
            var model = sellPurchaseOrderTakeStockSearchModel.ToBasePagedListModel<ProductDisplayFieldPagedListModel, OrderProduct, SellPurchaseOrderTakeStockSearchModel>();
            // Besides the order filters, this query takes the tenant and the in-stock, in-transit
            // and close-shipment stock-state flags.
            var orderProductList = await _orderProductService.GeMissingTakeStockReceiveListAsync(
                sellPurchaseOrderTakeStockSearchModel.TenantId,
                sellPurchaseOrderTakeStockSearchModel.OrderId,
                sellPurchaseOrderTakeStockSearchModel.SupplierId,
                sellPurchaseOrderTakeStockSearchModel.CategoryId,
                sellPurchaseOrderTakeStockSearchModel.ProductId,
                sellPurchaseOrderTakeStockSearchModel.ProductName,
                productDisplayFieldType,
                sellPurchaseOrderTakeStockSearchModel.InStockCloseShipmentStatus,
                sellPurchaseOrderTakeStockSearchModel.InStock,
                sellPurchaseOrderTakeStockSearchModel.InTransit,
                sellPurchaseOrderTakeStockSearchModel.Page,
                sellPurchaseOrderTakeStockSearchModel.PageSize,
                sellPurchaseOrderTakeStockSearchModel.OrderBy,
                sellPurchaseOrderTakeStockSearchModel.CultureName);

            if (orderProductList.Count > 0)
            {
                var order = await _orderService.GetEntityByIdAsync(sellPurchaseOrderTakeStockSearchModel.OrderId);

                var contract = await _contractService.GetEntityByIdAsync(order.ContractId);

                var productCategoryParaModel = await _productCategoryFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);

                var productDisplayFieldList = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);

                var productValueList = await _orderProductBomService.GetProductBomListAsync(order.Id);

                var orderDisplayFieldRecordList = await _orderDisplayFieldRecordService.GetListAsync(model.ProductCategoryId, sellPurchaseOrderTakeStockSearchModel.OrderId);

                // Customer price tiers for the contract's customer, in the order's working
                // language, feed the price cascade below.
                var customerProductList = await _customerProductService.GetListAsync(contract.CustomerId, null, null, order.WorkingLanguageId);
                var dynamicList = new List<Dictionary<string, object>>();

                foreach (var item in orderProductList)
                {
                    var orderProductRecordList = await _orderProductRecordService.GetList(item.Id, item.WorkingLanguageId, sellPurchaseOrderTakeStockSearchModel.PageSize);

                    // First throws InvalidOperationException on an empty list, so every order
                    // product here needs at least one record. This record supplies AmountWithTax
                    // when price is enabled.
                    var orderProductRecord = orderProductRecordList.First();

                    var orderProductRecordSetList = await _orderProductRecordService.GetPagesEntityList(item.Id, item.WorkingLanguageId);

                    var product = await _productService.GetEntityByIdAsync(item.ProductId);

                    var dynamicObject = new Dictionary<string, object>();

                    dynamicObject.Add("id", item.Id); //訂單產品Id，需提供給前端作為詳細視窗參數集註用
                    dynamicObject.Add("productGuid", product.Gid.ToString("n"));
                    dynamicObject.Add("productNo", product.ProductNo);

                    var productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);

                    var productCategoryAttributeValue = await _productCategoryAttributeValueService.GetEntityByIdAsync(product.ProductCategoryAttributeValueId);

                    var productCategoryAttributeDisplayName = productCategoryAttributeValue != null ? $" ({productCategoryAttributeValue.Name})" : string.Empty;


                    dynamicObject.Add("productCategoryName", productCategory.Name); //根目录类别名称

                    dynamicObject.Add("productCategoryAttributeDisplayName", productCategoryAttributeDisplayName); //子目录类别名称

                    if (productCategoryParaModel.ProductNameEnable)
                    {
                        dynamicObject.Add("productName", product.ProductName);
                    }

                    if (productCategoryParaModel.BrandEnable)
                    {
                        var brand = await _brandService.GetEntityByIdAsync(product.BrandId);

                        dynamicObject.Add("brandName", brand?.BrandName.ToPlaceHolderString());
                    }
                    // Defaults: with no matching tier and no BOM data, the price column gets an
                    // empty string and jsonPrice gets zero.
                    decimal unitAmount = decimal.Zero;
                    string priceText = string.Empty;
                    var priceEnable = productCategoryParaModel.PriceEnable;

                    // With price enabled, the order record's tax-inclusive amount is used.
                    // Otherwise, tiers are matched on the product's MasterAtProductId.
                    if (productCategoryParaModel.PriceEnable)
                    {
                        unitAmount = orderProductRecord.AmountWithTax;
                    }
                    else
                    {
                        // Tier lookup takes an exact quantity match first. With tiers at 10, 50
                        // and 100 and a quantity of 50, the 50 tier's price is used.
                        var customerPrice = customerProductList.Where(t => t.ProductId == product.MasterAtProductId).Where(t => t.Quantity == item.ProductQuantity).FirstOrDefault();

                        if (customerPrice != null)
                        {
                            unitAmount = customerPrice.Price;
                        }
                        else
                        {
                            // Next it takes the largest tier not above the quantity: quantity 60
                            // with tiers 10, 50 and 100 picks the 50 tier.
                            var customerContractPrice = customerProductList
                                                                      .Where(t => t.ProductId == product.MasterAtProductId)
                                                                      .Where(t => t.Quantity <= item.ProductQuantity)
                                                                      .OrderByDescending(t => t.Quantity)
                                                                      .FirstOrDefault();

                            if (customerContractPrice != null)
                            {
                                unitAmount = customerContractPrice.Price;
                            }
                            else
                            {
                                // Last it takes the smallest tier not below the quantity: quantity
                                // 5 with tiers 10, 50 and 100 picks the 10 tier. With no tiers at
                                // all, unitAmount stays zero.
                                var applyContractPrice = customerProductList
                                                                      .Where(t => t.ProductId == product.MasterAtProductId)
                                                                      .Where(t => t.Quantity >= item.ProductQuantity)
                                                                      .OrderBy(t => t.Quantity)
                                                                      .FirstOrDefault();

                                if (applyContractPrice != null)
                                {
                                    unitAmount = applyContractPrice.Price;
                                }
                            }
                        }
                    }

                    // When the order has BOM data and GetFilterValue finds an entry for this
                    // product, its values replace whatever the record or tier steps set, including
                    // priceText.
                    if (productValueList.Any())
                    {
                        DisplayFieldRecordBomParaModel? displayFieldRecordBomParaModel = _displayFieldRecordBomService.GetFilterValue(productValueList.ToList(), product.Id);

                        if (displayFieldRecordBomParaModel != null)
                        {
                            priceEnable = displayFieldRecordBomParaModel.PriceEnable;
                            priceText = displayFieldRecordBomParaModel.PriceText;
                            unitAmount = displayFieldRecordBomParaModel.Price;
                        }
                    }

                    // "price" carries display text, which is set only from BOM data. "jsonPrice"
                    // carries the numeric unit amount serialized with ToJson.
                    dynamicObject.Add("price", priceText.ToPlaceHolderString());
                    dynamicObject.Add("jsonPrice", unitAmount.ToJson());

                    // Same display-field filling as the order-product table: rows match on key and
                    // product id, hscode is taken from the product, and fixed keys are not
                    // overwritten.
                    foreach (var item2 in productDisplayFieldList)
                    {
                        string productFieldRecordValue = orderDisplayFieldRecordList
                            .Find(pfr => pfr.Key.Equals(item2.Key) && pfr.ProductId.Equals(product.Id))?.Value.ToPlaceHolderString();

                        if (item2.Key.Equals("hscode", System.StringComparison.OrdinalIgnoreCase))
                        {
                            productFieldRecordValue = product.HsCode;
                        }

                        if (!dynamicObject.ContainsKey(item2.Key))
                        {
                            dynamicObject.Add(item2.Key, productFieldRecordValue.ToPlaceHolderString());
                        }
                    }

                    dynamicList.Add(dynamicObject);
                }

                model.DataSource = dynamicList;
                // As in the other overloads, the row dictionaries and the queried page are both
                // set on the model only when the page is not empty.
                model.LoadPagedList(orderProductList);
            }
            return model;
        }
        #endregion
    }
}
