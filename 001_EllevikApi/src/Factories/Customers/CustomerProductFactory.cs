/*
 * Builds the view models for customer products and products: flat key/value rows for paged list
 * grids, a dictionary of attribute values for one product, and parameter models that carry a
 * two-level bill of materials. Each paged method first loads the category settings, the list
 * display fields, their values and the category BOM slots once. It then walks the page row by row,
 * fetching product, category, brand and BOM data per row, and keys the BOM and attribute columns
 * by names from EllevikProductDefaults. GetCustomerProductListAsync loads attribute records for
 * all listed products in one call and hands them to the private helpers, which filter them per
 * product.
 */
#nullable enable
using Ellevik.Services.Brands;
using Ellevik.Services.Common;
using Ellevik.Services.Customers;
using Ellevik.Services.Media;
using Ellevik.Services.Products;
using Ellevik.Services.Products.Parameters;
using Ellevik.Api.Extensions;
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Framework;
using Ellevik.Api.Models.Common;
using Ellevik.Api.Models.Customers;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Utility;

namespace Ellevik.Api.Factories.Customers
{
    /// <summary>
    /// Customer product model factory
    /// </summary>
    public class CustomerProductFactory : ICustomerProductFactory
    {
        /// <summary>
        /// All fields are injected services, assigned once in the constructor and only read
        /// afterwards, so the factory holds no per-call state and calls do not depend on each
        /// other.
        /// </summary>
        private readonly IBrandService _brandService;
        private readonly ICustomerProductService _customerProductService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IProductDisplayFieldValueService _productDisplayFieldValueService;
        private readonly ICurrencyService _currencyService;
        private readonly IProductService _productService;
        /// <summary>
        /// Supplies attribute definitions (name, control type, switch rule) and a category's
        /// attribute list; the per-product attribute values come from the record service in the
        /// next field.
        /// </summary>
        private readonly IProductCategoryAttributeService _productAttributeService;
        private readonly IProductAttributeRecordService _productAttributeValueService;
        private readonly IPictureMappingService _pictureMappingService;
        private readonly IProductBomService _productBomService;
        private readonly IProductDisplayFieldService _productDisplayFieldService;
        private readonly IPictureService _pictureService;
        private readonly IProductCategoryBomService _categoryBomService;
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;
        private readonly IProductDisplayFieldValueFactory _productDisplayFieldValueFactory;

        #region 构造函数
        public CustomerProductFactory(IBrandService brandService,
            ICustomerProductService customerProductService,
            IProductCategoryService productCategoryService,
            IProductDisplayFieldValueService productDisplayFieldValueService,
            ICurrencyService currencyService,
            IProductService productService,
            IProductCategoryAttributeService productAttributeService,
            IProductAttributeRecordService productAttributeValueService,
            IPictureMappingService pictureMappingService,
            IProductBomService productBomService,
            IProductDisplayFieldService productDisplayFieldService,
            IPictureService pictureService,
            IProductCategoryBomService categoryBomService,
            IProductCategoryModelFactory productCategoryModelFactory,
            IProductDisplayFieldValueFactory productDisplayFieldValueFactory)
        {
            this._brandService = brandService;
            this._customerProductService = customerProductService;
            this._productCategoryService = productCategoryService;
            this._productDisplayFieldValueService = productDisplayFieldValueService;
            this._currencyService = currencyService;
            this._productService = productService;
            this._productAttributeService = productAttributeService;
            this._productAttributeValueService = productAttributeValueService;
            this._pictureMappingService = pictureMappingService;
            this._productBomService = productBomService;
            this._productDisplayFieldService = productDisplayFieldService;
            this._pictureService = pictureService;
            this._categoryBomService = categoryBomService;
            this._productCategoryModelFactory = productCategoryModelFactory;
            this._productDisplayFieldValueFactory = productDisplayFieldValueFactory;
        }
        #endregion

        #region 接口方法
        /// <summary>
        /// Prepare customer product paged model
        /// </summary>
        /// <param name="model">Customer product paged model</param>
        /// <param name="customerProductList">Customer product pagedList</param>
        /// <returns>Customer product paged model</returns>
        public virtual async Task<CustomerProductPagedListModel> PrepareCustomerProductPagedListModelAsync(
            CustomerProductPagedListModel model,
            IPagedList<Core.Domain.Customers.CustomerProduct> customerProductList)
        {
            // Holds one dictionary per customer product, in page order; the dictionary keys serve
            // as the grid's column names.
            List<Dictionary<string, object>> dataList = new List<Dictionary<string, object>>();
            // The category flags decide which optional columns appear (name, brand, Sku), so every
            // row of one page gets the same key set.
            var categoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);
            var productDisplayFields = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, Core.Domain.Products.ProductDisplayFieldType.ProductList);
            // Display field values for every product on the page are loaded in one call before the
            // loop, and each row later picks its own by product id and attribute id.
            var productDisplayFieldValues = 
                (await _productDisplayFieldValueFactory.PrepareProductDisplayFieldValueListAsync(model.ProductCategoryId, customerProductList.Select(p => p.ProductId).ToArray(), Core.Domain.Products.ProductDisplayFieldType.ProductList)).ToList();
            var productCategoryBoms = await _categoryBomService.GetListAsync(model.ProductCategoryId);
            // Collects BOM entries across all rows; each lookup below filters by parent product
            // id, so entries gathered for earlier rows are not matched to later ones.
            List<Core.Domain.Products.ProductBom> productBoms = new List<Core.Domain.Products.ProductBom>();

            //convert data
            foreach (var customerProduct in customerProductList)
            {
                var product = await _productService.GetEntityByIdAsync(customerProduct.ProductId);
                // Only entries from this list whose ParentProductId is this product are later
                // matched to the category BOM slots.
                productBoms.AddRange(await _productBomService.CalculateSubProductBomListAsync(product!.Id));

                // Id is the customer-product id, while ProductGuid is the product's Gid in the "N"
                // format, 32 hex digits without hyphens.
                Dictionary<string, object> dic = new Dictionary<string, object>
                {
                    { "Id", customerProduct.Id },
                    { "ProductGuid", product.Gid.ToString("N") },
                    { "ProductNo", product!.ProductNo },
                };

                var productCategory = await _productCategoryService.GetEntityByIdAsync(product!.ProductCategoryId);
                dic.Add("CategoryName", productCategory.Name);

                if (categoryPara.ProductNameEnable)
                {
                    dic.Add("ProductName", product!.ProductName);
                }
                if (categoryPara.BrandEnable)
                {
                    var brand = await _brandService.GetEntityByIdAsync(product!.BrandId);
                    // A missing brand gives an empty string here, whereas the product-list
                    // overload shows "-".
                    dic.Add("Brand", brand?.BrandName ?? "");
                }

                string key = "";
                // Adds one column per category BOM slot. The column holds the matching
                // sub-product's number, or, for AutoCreate slots, only whether such a sub-product
                // exists, rendered through BoolToHtml. With no matching entry the id falls back to
                // 0, and when no product is found the value is an empty string.
                foreach (var productCategoryBom in productCategoryBoms)
                {
                    key = EllevikProductDefaults.ProductCategoryBomControlModelName(productCategoryBom.Id);
                    var productId = productBoms.Find(pb => pb.ParentProductId == product!.Id && pb.ProductCategoryBomId == productCategoryBom.Id)?.ProductId ?? 0;
                    var value = (await _productService.GetEntityByIdAsync(productId))?.ProductNo ?? "";
                    dic.Add(key, productCategoryBom.AutoCreate ? (!string.IsNullOrEmpty(value)).BoolToHtml("") : value);
                }

                // Each list display field becomes a column keyed by its attribute id; a product
                // with no stored value gets "-" before formatting.
                foreach (var item in productDisplayFields)
                {
                    key = EllevikProductDefaults.ProductCategoryAttributeControlModelName(item.ProductAttributeId);
                    var value = productDisplayFieldValues.Find(cpav => cpav.ProductId == customerProduct.ProductId && cpav.ProductAttributeId == item.ProductAttributeId)?.Value ?? "-";
                    // ParameterFormatter formats the raw value according to the attribute's
                    // control type, with the picture service passed in. The attribute definition
                    // is fetched again for every row and field.
                    value = await new ParameterFormatter().ParseParameterValueAsync((await _productAttributeService.GetEntityByIdAsync(item.ProductAttributeId)).AttributeControlTypeId, value, _pictureService);
                    dic.Add(key, value);
                }

                if (categoryPara.StockEnable)
                {
                    // The Sku text comes from the category settings, so it is the same on every
                    // row.
                    dic.Add("Sku", categoryPara.Sku);
                }

                // Published is added on every row, as the last column, rendered through
                // BoolToHtml.
                dic.Add("Published", product!.Published.BoolToHtml(""));

                dataList.Add(dic);
            }

            model.DataSource = dataList;

            // Copies paging data from the source list onto the model; DataSource holds only the
            // rows of the current page.
            model.LoadPagedList(customerProductList);

            return model;
        }

        /// <summary>
        /// 获取产品属性显示字段值
        /// </summary>
        /// <param name="productCategoryId">产品类别ID</param>
        /// <param name="productId">产品ID</param>
        /// <returns></returns>
        public virtual async Task<Dictionary<string, object>> GetProductDisplayFieldValueAsync(int productCategoryId, int productId)
        {
            // Returns one entry per attribute of the category, keyed by its control-model name. An
            // attribute with no stored value for the product maps to an empty string rather than
            // being left out.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            var productAttributeList = await _productAttributeService.GetListByProductCategoryIdAsync(productCategoryId);
            // All display field values of the product are read once, and each attribute then takes
            // the first value whose ProductAttributeId matches.
            var productAttributeValueList = (await _productDisplayFieldValueService.GetListAsync(productId)).ToList();
            foreach (var productAttribute in productAttributeList)
            {
                string key = EllevikProductDefaults.ProductCategoryAttributeControlModelName(productAttribute.Id);
                var value = productAttributeValueList.Find(m => m.ProductAttributeId == productAttribute.Id) == null ? "" : productAttributeValueList.Find(m => m.ProductAttributeId == productAttribute.Id)!.Value;
                // If two attributes yield the same key, the later one overwrites the earlier one,
                // so Dictionary.Add never meets a duplicate here.
                if (dic.ContainsKey(key))
                {
                    dic[key] = value;
                }
                else
                {
                    dic.Add(key, value);
                }
            }
            return dic;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="categoryId"></param>
        /// <param name="customerProductStatusId"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        public virtual async Task<IList<CustomerProductParaModel>> GetCustomerProductListAsync(
            int customerId,
            int categoryId = 0,
            int customerProductStatusId = 0,
            string searchText = "")
        {
            // An empty list, not null, is returned when the customer has no matching products.
            List<CustomerProductParaModel> customerProductParaModelList = new List<CustomerProductParaModel>();
            // The category, status and search filters are passed straight to the service, with
            // zero and the empty string as their defaults.
            var customerProductList = (await _customerProductService.GetListByCustomerIdAsync(customerId, categoryId, customerProductStatusId, searchText)).ToList();
            if (customerProductList.Count == 0)
            {
                return customerProductParaModelList;
            }
            // Attribute records for all listed products are loaded in one batch and filtered per
            // product inside the helper.
            var productAttributeValueList = (await _productAttributeValueService.GetListByProductIdsAsync(customerProductList.Select(cp => cp.ProductId).ToArray())).ToList();

            var productCategoryList = (await _productCategoryService.GetListAsync()).ToList();
            // Only categories whose StockClassificationStatusId is 1 qualify. Customer products in
            // other categories are dropped from the result, although their attribute records were
            // already loaded.
            var productCategoryIds = productCategoryList.FindAll(c => c.StockClassificationStatusId == 1).Select(c => c.Id).ToArray();
            // Each customer product's category is found by loading its product inside the filter
            // predicate.
            var customerProductList2 = customerProductList.FindAll(cp => productCategoryIds.Contains(_productService.GetEntityByIdAsync(cp.ProductId).Result.ProductCategoryId));

            foreach (var customerProduct in customerProductList2)
            {
                // Builds the header model, including the brand, attributes and weights, before the
                // BOM entries are appended.
                var customerProductParaModel = await PrepareCustomerProductParaModelAsync(customerProduct, productAttributeValueList);

                var productBomList = await _productBomService.CalculateSubProductBomListAsync(customerProduct.ProductId);
                // Flattens two BOM levels into one list: each entry of the product's BOM list is
                // added, followed at once by the entries of that entry's own BOM list. For a
                // product with entries A and B, where A has A1, the order is A, A1, B. A1's own
                // entries are not visited.
                foreach (var productBom in productBomList)
                {
                    var para = customerProductParaModel.ProductParaModelBomList;
                    var product = await _productService.GetEntityByIdAsync(productBom.ProductId);
                    var productParaModel = await PrepareProductParaModelAsync(product);
                    para.Add(productParaModel);

                    var subProductBomList = await _productBomService.CalculateSubProductBomListAsync(productBom.ProductId);
                    foreach (var subProductBom in subProductBomList)
                    {
                        para = customerProductParaModel.ProductParaModelBomList;
                        product = await _productService.GetEntityByIdAsync(subProductBom.ProductId);
                        productParaModel = await PrepareProductParaModelAsync(product);
                        para.Add(productParaModel);
                    }
                }

                customerProductParaModelList.Add(customerProductParaModel);
            }

            return customerProductParaModelList;
        }

        /// <summary>
        /// Prepare paged product list model
        /// </summary>
        /// <param name="model">Product pagedList model</param>
        /// <param name="productList">Products</param>
        /// <returns>Product pagedList model</returns>
        public virtual async Task<CustomerProductPagedListModel> PrepareCustomerProductPagedListModelAsync(
            CustomerProductPagedListModel model,
            IPagedList<Core.Domain.Products.Product> productList)
        {
            // An empty page returns the model as passed in, without setting DataSource or loading
            // paging data.
            if (productList.Count == 0)
            {
                return model;
            }

            // The rows here are keyed by product, with no customer-product Id, Sku or Published
            // column.
            List<Dictionary<string, object>> dataList = new List<Dictionary<string, object>>();

            var categoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(model.ProductCategoryId);
            var productDisplayFields = await _productDisplayFieldService.GetListAsync(model.ProductCategoryId, Core.Domain.Products.ProductDisplayFieldType.ProductList);
            var productDisplayFieldValues =
                (await _productDisplayFieldValueFactory.PrepareProductDisplayFieldValueListAsync(model.ProductCategoryId, productList.Select(p => p.Id).ToArray(), Core.Domain.Products.ProductDisplayFieldType.ProductList)).ToList();
            var productCategoryBoms = await _categoryBomService.GetListAsync(model.ProductCategoryId);
            List<Core.Domain.Products.ProductBom> productBoms = new List<Core.Domain.Products.ProductBom>();


            //convert data
            foreach (var product in productList)
            {
                // As in the customer-product overload, BOM entries accumulate across rows, and the
                // slot lookups filter by this product's id.
                productBoms.AddRange(await _productBomService.CalculateSubProductBomListAsync(product.Id));
                Dictionary<string, object> dic = new Dictionary<string, object>
                {
                    { "ProductGuid", product.Gid.ToString("N") },
                    { "ProductNo", product!.ProductNo },
                };

                if (categoryPara.ProductNameEnable)
                {
                    dic.Add("ProductName", product!.ProductName);
                }

                var productCategory = await _productCategoryService.GetEntityByIdAsync(product!.ProductCategoryId);
                dic.Add("CategoryName", productCategory.Name);

                if (categoryPara.BrandEnable)
                {
                    var brand = await _brandService.GetEntityByIdAsync(product!.BrandId);
                    // A missing brand shows "-" here, unlike the empty string in the
                    // customer-product overload.
                    dic.Add("Brand", brand?.BrandName??"-");
                }

                string key = "";
                // Same BOM slot columns as the customer overload: the sub-product number, or for
                // AutoCreate slots its presence through BoolToHtml.
                foreach (var productCategoryBom in productCategoryBoms)
                {
                    key = EllevikProductDefaults.ProductCategoryBomControlModelName(productCategoryBom.Id);
                    var productId = productBoms.Find(pb => pb.ParentProductId == product.Id && pb.ProductCategoryBomId == productCategoryBom.Id)?.ProductId ?? 0;
                    var value = (await _productService.GetEntityByIdAsync(productId))?.ProductNo ?? "";
                    dic.Add(key, productCategoryBom.AutoCreate ? (!string.IsNullOrEmpty(value)).BoolToHtml("") : value);
                }

                foreach (var item in productDisplayFields)
                {
                    key = EllevikProductDefaults.ProductCategoryAttributeControlModelName(item.ProductAttributeId);
                    // Values are matched by the product's own Id, since there is no
                    // customer-product wrapper here.
                    var value = productDisplayFieldValues.Find(cpav => cpav.ProductId == product.Id && cpav.ProductAttributeId == item.ProductAttributeId)?.Value ?? "-";
                    value = await new ParameterFormatter().ParseParameterValueAsync((await _productAttributeService.GetEntityByIdAsync(item.ProductAttributeId)).AttributeControlTypeId, value, _pictureService);
                    dic.Add(key, value);
                }

                dataList.Add(dic);
            }
            model.DataSource = dataList;

            model.LoadPagedList(productList);

            return model;
        }
        #endregion

        #region 帮助类函数
        /// <summary>
        /// 产品参数模型
        /// </summary>
        /// <param name="customerProduct"></param>
        /// <param name="productAttributeValueList"></param>
        /// <returns></returns>
        private async Task<CustomerProductParaModel> PrepareCustomerProductParaModelAsync(Core.Domain.Customers.CustomerProduct customerProduct, List<Core.Domain.Products.ProductAttributeRecord> productAttributeValueList)
        {
            // Builds the header of one customer product: product, category, brand and price data,
            // plus a ParaInfo map of labeled parameters.
            var product = await _productService.GetEntityByIdAsync(customerProduct.ProductId);
            // This model always keeps the default image path, because no picture mapping is looked
            // up for it.
            var pictureUrl = "/images/default-image.png";

            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();
            var brand = await _brandService.GetEntityByIdAsync(product!.BrandId);
            var productCategory = await _productCategoryService.GetEntityByIdAsync(product!.ProductCategoryId);

            // Quantity uses "#0.##" followed by the category's Sku text, so 2.5 with Sku "kg"
            // gives "2.5kg" and 3.456 gives "3.46kg". Prices carry the default currency's code.
            // CustomerBrand is true only when a brand exists and is in-house.
            CustomerProductParaModel customerProductParaModel = new CustomerProductParaModel
            {
                Id = customerProduct.Id,
                ProductGuid = product!.Gid.ToString("N"),
                ProductNo = product!.ProductNo,
                ProductName = product!.ProductName,
                CategoryName = productCategory.Name,
                Quantity = customerProduct.Quantity.ToString("#0.##") + productCategory.Sku,
                Price = product!.Price.MoneyToString(currencyCode: defaultCurrency.CurrencyCode),
                ProductCost = product!.ProductCost.MoneyToString(currencyCode: defaultCurrency.CurrencyCode),
                PictureUrl = pictureUrl,
                CustomerProductStatusId = customerProduct.CustomerProductStatusId,
                CustomerProductStatusText = customerProduct.CustomerProductStatus.GetDescription(),
                CustomerBrand = brand != null && brand.InHouseBrand,
            };

            // The brand entry is always added first, with a fixed fallback text when no brand
            // exists, so a later attribute with the same name is skipped.
            customerProductParaModel.ParaInfo.Add("品牌", brand == null ? "无品牌" : brand.BrandName);
            // Only this product's records are used, since the list passed in holds records for
            // every listed product.
            foreach (var productAttributeValue in productAttributeValueList.FindAll(pav => pav.ProductId == product.Id))
            {
                var productAttribute = await _productAttributeService.GetEntityByIdAsync(productAttributeValue.ProductAttributeId);

                // An attribute with a switch attribute is shown only when this product has a
                // record for that switch attribute whose value equals SwitchProductAttributeValue.
                // For example, with switch attribute 3 and value "1", it is shown only if the
                // record for attribute 3 holds "1"; a missing record hides it.
                if (productAttribute.SwitchProductAttributeId > 0)
                {
                    var pavShow = productAttributeValueList.Find(pav => pav.ProductId == product.Id && pav.ProductAttributeId == productAttribute.SwitchProductAttributeId);
                    if (pavShow == null || pavShow.Value != productAttribute.SwitchProductAttributeValue)
                    {
                        continue;
                    }
                }

                var key = productAttribute.Name;
                string value = await new ParameterFormatter().ParseParameterValueAsync(productAttribute.AttributeControlTypeId, productAttributeValue.Value, _pictureService);
                // The first value wins for each attribute name, and later records with the same
                // name are ignored.
                if (!customerProductParaModel.ParaInfo.ContainsKey(key))
                {
                    customerProductParaModel.ParaInfo.Add(key, value);
                }
            }

            // The gross and net weight entries appear only when the weight is positive. They use
            // up to three decimals plus the category's weight unit, so 12.5 gives "12.5" and 3
            // gives "3" before the unit.
            if (product.Weight > 0)
            {
                customerProductParaModel.ParaInfo.Add("毛重", product!.Weight.ToString("#0.###") + productCategory.WeightSku);
            }

            if (product.NetWeight > 0)
            {
                customerProductParaModel.ParaInfo.Add("净重", product!.NetWeight.ToString("#0.###") + productCategory.WeightSku);
            }

            return customerProductParaModel;
        }

        /// <summary>
        /// 产品参数模型
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private async Task<ProductParaModel> PrepareProductParaModelAsync(Core.Domain.Products.Product product)
        {
            // Unlike the customer helper, attribute records are loaded for this single product, so
            // the FindAll below keeps all of them.
            var productAttributeValueList = (await _productAttributeValueService.GetListByProductIdAsync(product!.Id)).ToList();
            var pictureUrl = "/images/default-image.png";

            // The first mapped picture's URL replaces the default image; with no mapping the
            // default path stays.
            var picture = (await _pictureMappingService.GetListAsync(product)).ToList();
            if (picture.Count > 0)
            {
                pictureUrl = await _pictureService.GetPictureUrlAsync(picture.FirstOrDefault()!.PictureId);
            }

            var productCategory = await _productCategoryService.GetEntityByIdAsync(product!.ProductCategoryId);
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();
            var brand = await _brandService.GetEntityByIdAsync(product!.BrandId);

            ProductParaModel productParaModel = new ProductParaModel
            {
                ProductGuid = product!.Gid.ToString("N"),
                ProductNo = product!.ProductNo,
                ProductName = product!.ProductName,
                CategoryName = productCategory.Name,
                Price = product!.Price.MoneyToString(currencyCode: defaultCurrency.CurrencyCode),
                ProductCost = product!.ProductCost.MoneyToString(currencyCode: defaultCurrency.CurrencyCode),
                PictureUrl = pictureUrl,
            };

            // Here the brand entry appears only when the category has brands enabled. This differs
            // from the customer helper, which always adds it.
            if (productCategory.BrandEnable)
            {
                productParaModel.ParaInfo.Add("品牌", brand == null ? "无品牌" : brand.BrandName);
            }
            // Applies the same switch-attribute rule and first-wins naming as the customer helper.
            foreach (var productAttributeValue in productAttributeValueList.FindAll(pav => pav.ProductId == product.Id))
            {
                var productAttribute = await _productAttributeService.GetEntityByIdAsync(productAttributeValue.ProductAttributeId);

                if (productAttribute.SwitchProductAttributeId > 0)
                {
                    var pavShow = productAttributeValueList.Find(pav => pav.ProductId == product.Id && pav.ProductAttributeId == productAttribute.SwitchProductAttributeId);
                    if (pavShow == null || pavShow.Value != productAttribute.SwitchProductAttributeValue)
                    {
                        continue;
                    }
                }

                var key = productAttribute.Name;
                string value = await new ParameterFormatter().ParseParameterValueAsync(productAttribute.AttributeControlTypeId, productAttributeValue.Value, _pictureService);
                if (!productParaModel.ParaInfo.ContainsKey(key))
                {
                    productParaModel.ParaInfo.Add(key, value);
                }
            }

            // Weight entries follow the same rule as in the customer helper: only positive values,
            // three decimals at most, followed by the category's weight unit.
            if (product.Weight > 0)
            {
                productParaModel.ParaInfo.Add("毛重", product!.Weight.ToString("#0.###") + productCategory.WeightSku);
            }

            if (product.NetWeight > 0)
            {
                productParaModel.ParaInfo.Add("净重", product!.NetWeight.ToString("#0.###") + productCategory.WeightSku);
            }

            return productParaModel;
        }
        #endregion
    }
}
