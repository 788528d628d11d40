/*
 * Turns a page of products, or a page of a customer's product assignments, into a list of
 * string-keyed row dictionaries for a paged list model. Both overloads read the category's
 * settings and its display fields once, then build each row per item: fixed identity columns, then
 * product name and brand if the category enables them, then one column per display field filled
 * from the product's field records in the working language. The first overload may add a
 * "selected" flag, and the second adds status, audit and brand flags. Each one stores the rows as
 * DataSource and loads paging from the same input page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Utility;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;

namespace Ellevik.Api.Factories
{
    public partial class ProductDisplayFieldFactory : IProductDisplayFieldFactory
    {
        /// <summary>
        /// Builds rows for plain products, using the model's ProductCategoryId, CustomerId and
        /// OrderId to decide the columns and the selection flag.
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(ProductDisplayFieldPagedListModel model, IPagedList<Core.Domain.Products.Product> productList,ProductDisplayFieldType productDisplayFieldType)
        {
            // An empty page returns the model untouched, so DataSource is not set and
            // LoadPagedList is not called.
            if (productList.Count == 0)
            {
                return model;
            }
            var workingLanguage = await _workContext.GetWorkingLanguageAsync();

            var productIds = productList.Select(p => p.Id).ToArray();

            var productCategoryParaModel = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);

            var productDisplayFieldList = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);
            //fieldValueList
            var fieldValueList = await _productDisplayFieldValueFactory.PrepareProductDisplayFieldValueListAsync(model.ProductCategoryId,productIds,productDisplayFieldType);
            fieldValueList.ToList();

            var dataSource = new List<Dictionary<string, dynamic>>();
            foreach (var product in productList)
            {
                var productFieldRecordList = await _productFieldRecordService.GetListAsync(product.Id,workingLanguage.Id);
                var productFieldRecordList2 = productFieldRecordList.ToList();
                // The row is typed dynamic, so Add and the indexer are resolved at run time
                // against Dictionary<string, dynamic>.
                dynamic dataEntry = new Dictionary<string, dynamic>()
                {
                    {"productGid",product.Gid.ToString("n")},
                    {"productNo",product.ProductNo},
                    {"productCategoryName",(await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId)).Name},
                };

                if (productCategoryParaModel.ProductNameEnable)
                {
                    dataEntry.Add("productName", product.ProductName);
                }

                if (productCategoryParaModel.BrandEnable)
                {
                    // If no brand is found, the null-conditional chain stores null rather than a
                    // placeholder.
                    dataEntry.Add("brandName", (await _brandService.GetEntityByIdAsync(product.BrandId))?.BrandName.ToPlaceHolderString("-"));
                }

                foreach (var item in productDisplayFieldList)
                {
                    // Takes the first field record whose Key equals the display field's key. If
                    // none matches, fieldValue below is null.
                    var productFieldRecord = productFieldRecordList2.Find(pfr => pfr.Key.Equals(item.Key));
                    var fieldValue = productFieldRecord?.Value.ToPlaceHolderString("-");
                    // Dictionary.Add throws on a duplicate key, so a display field whose key
                    // matches an existing column, such as "productNo", is skipped and the earlier
                    // value is kept.
                    if (!((Dictionary<string,dynamic>)dataEntry).ContainsKey(item.Key))
                    {
                        ((Dictionary<string,dynamic>)dataEntry).Add(item.Key, fieldValue);
                    }
                }

                if (model.CustomerId > 0)
                {
                    var customerProductList = (await _customerProductService.GetListByCustomerIdAsync(model.CustomerId, model.ProductCategoryId)).ToList();
                    // Add would throw if "selected" already existed, but this is the first place
                    // the key is written.
                    dataEntry.Add("selected", customerProductList.Find(cp => cp.ProductId == product.Id) != null);
                }

                if (model.OrderId > 0)
                {
                    var orderProductList = (await _orderProductService.GetListByOrderIdAsync(model.OrderId)).ToList();
                    // The indexer adds the key or overwrites it. When both CustomerId and OrderId
                    // are above zero, order membership decides "selected", so a product in the
                    // order but not the customer's list ends up true.
                    dataEntry["selected"] = orderProductList.Find(cp => cp.ProductId == product.Id) != null;
                }
                
                dataSource.Add(dataEntry);
            }

            model.DataSource = dataSource;
            model.LoadPagedList(productList);

            return model;
        }

        /// <summary>
        /// Builds rows for a customer's products, loading each product by ProductId. This overload
        /// names its key "productGuid", while the other names it "productGid".
        /// </summary>
        public async Task<ProductDisplayFieldPagedListModel> PrepareProductDisplayFieldPagedListModelAsync(ProductDisplayFieldPagedListModel model, IPagedList<CustomerProduct> customerProductList, ProductDisplayFieldType productDisplayFieldType)
        {
            if (customerProductList.Count == 0)
            {
                return model;
            }
            var workingLanguage = await _workContext.GetWorkingLanguageAsync();

            var productIds = customerProductList.Select(p => p.ProductId).ToArray();

            var productCategoryParaModel = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);

            var productDisplayFieldList= await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, productDisplayFieldType);

            var dataSource = new List<Dictionary<string, dynamic>>();
            foreach (var cProduct in customerProductList)
            {
                var product = await _productService.GetEntityByIdAsync(cProduct.ProductId);
                var productFieldRecordList = await _productFieldRecordService.GetListAsync(product.Id,workingLanguage.Id);
                var productFieldRecordList2 = productFieldRecordList.ToList();
                var brand = await _brandService.GetEntityByIdAsync(product.BrandId);
                
                // "id" is the customer-product record's Id, not the product's Id.
                dynamic dataEntry = new Dictionary<string, dynamic>()
                {
                    {"id",cProduct.Id},
                    {"productGuid",product.Gid.ToString("n")},
                    {"productNo",product.ProductNo},
                    {"productCategoryName",(await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId)).Name}
                };

                if (productCategoryParaModel.ProductNameEnable)
                {
                    dataEntry.Add("productName", product.ProductName);
                }

                if (productCategoryParaModel.BrandEnable)
                {
                    // The brand was loaded once above and is reused for both "brandName" and
                    // "edited".
                    dataEntry.Add("brandName", brand?.BrandName.ToPlaceHolderString("-"));
                }

                foreach (var item in productDisplayFieldList)
                {
                    var productFieldRecord = productFieldRecordList2.Find(pfr => pfr.Key.Equals(item.Key));
                    var fieldValue = productFieldRecord?.Value.ToPlaceHolderString("-");
                    if (!((Dictionary<string,dynamic>)dataEntry).ContainsKey(item.Key))
                    {
                        ((Dictionary<string,dynamic>)dataEntry).Add(item.Key, fieldValue);
                    }
                }

                dataEntry.Add("customerProductStatusId", cProduct.CustomerProductStatusId);
                // Sends the status as both its numeric id and its description text.
                dataEntry.Add("customerProductStatusText", cProduct.CustomerProductStatus.GetDescription());

                dataEntry.Add("audited", product.Audited);
                // This is true only when a brand was found and it is marked in-house. A missing
                // brand gives false.
                dataEntry.Add("edited", brand?.InHouseBrand ?? false);
                
                dataSource.Add(dataEntry);
            }

            model.DataSource = dataSource;
            // Paging is loaded from the customer-product page, so the totals count assignments and
            // not products.
            model.LoadPagedList(customerProductList);

            return model;
        }
    }
}
