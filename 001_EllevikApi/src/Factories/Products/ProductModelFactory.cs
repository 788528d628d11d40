/*
 * Turns products and their category configuration into the models used by the product edit form,
 * list, detail page, item cards and Excel files. It also writes submitted forms and imported sheet
 * rows back through the product, BOM, attribute, picture, supplier and localization services. The
 * product category drives almost every choice: which BOM slots, attributes and columns appear,
 * whether brand, supplier, weight, price or stock data is shown, and how sizes are formatted.
 * Saving an edited product walks up the BOM tree, recomputing parent weights and flagging parents
 * for a field-record refresh. Export reuses the list header and row builders with forExcel set, so
 * their field keys must agree.
 */
using Ellevik.Api.Extensions;
using Ellevik.Api.Factories.Localization;
using Ellevik.Api.Factories.Suppliers;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Attributes;
using Ellevik.Api.Models.Common;
using Ellevik.Api.Models.Media;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Utility;
using Ellevik.Services.Brands;
using Ellevik.Services.Common;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;
using Ellevik.Services.Products;
using Ellevik.Services.Products.Parameters;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc.Rendering;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace Ellevik.Api.Factories.Products
{
    /// <summary>
    /// Represents the product model factory implementation
    /// </summary>
    public partial class ProductModelFactory : IProductModelFactory
    {
        /// <summary>
        /// Injected services, each assigned once in the constructor and never reassigned; the
        /// category, BOM, attribute and localization services are used throughout, while the cache
        /// manager is read only when clearing sub-BOM cache entries.
        /// </summary>
        private readonly IBrandService _brandService;
        private readonly IProductService _productService;
        private readonly IProductBomService _productBomService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IProductCategoryBomService _productCategoryBomService;
        private readonly IProductFieldRecordService _productFieldRecordService;
        private readonly ICurrencyService _currencyService;
        private readonly ISupplierService _supplierService;
        private readonly ISupplierProductService _supplierProductService;
        private readonly IProductCategoryAttributeService _productCategoryAttributeService;
        private readonly IProductCategoryAttributeValueService _productCategoryAttributeValueService;
        private readonly IProductAttributeRecordService _productAttributeRecordService;
        private readonly IProductAttributeRecordFactory _productAttributeRecordFactory;
        private readonly IProductBomFactory _productBomFactory;
        private readonly IPictureService _pictureService;
        private readonly IPictureMappingService _pictureMappingService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly ILocalizationService _localizationService;
        private readonly IStaticCacheManager _staticCacheManager;
        private readonly IWorkContext _workContext;
        private readonly ProductSettings _productSettings;
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;
        private readonly ISupplierProductFactory _supplierProductFactory;
        private readonly ILocalizedModelFactory _localizedModelFactory;
        public ProductModelFactory(
            IBrandService brandService,
            IProductService productService,
            IProductBomService productBomService,
            IProductCategoryService productCategoryService,
            IProductCategoryBomService productCategoryBomService,
            IProductFieldRecordService productFieldRecordService,
            ICurrencyService currencyService,
            ISupplierService supplierService,
            ISupplierProductService supplierProductService,
            IProductCategoryAttributeService productCategoryAttributeService,
            IProductCategoryAttributeValueService productCategoryAttributeValueService,
            IProductAttributeRecordService productAttributeRecordService,
            IProductAttributeRecordFactory productAttributeRecordFactory,
            IProductBomFactory productBomFactory,
            IPictureService pictureService,
            IPictureMappingService pictureMappingService,
            ILocalizedEntityService localizedEntityService,
            ILocalizationService localizationService,
            IStaticCacheManager staticCacheManager,
            IWorkContext workContext,
            ProductSettings productSettings,
            IProductCategoryModelFactory productCategoryModelFactory,
            ISupplierProductFactory supplierProductFactory,
             ILocalizedModelFactory localizedModelFactory)
        {
            // Plain assignments with no checks; every dependency is used as handed in by the
            // container.
            _brandService = brandService;
            _productService = productService;
            _productBomService = productBomService;
            _productCategoryService = productCategoryService;
            _productCategoryBomService = productCategoryBomService;
            _productFieldRecordService = productFieldRecordService;
            _currencyService = currencyService;
            _supplierService = supplierService;
            _supplierProductService = supplierProductService;
            _productCategoryAttributeService = productCategoryAttributeService;
            _productCategoryAttributeValueService = productCategoryAttributeValueService;
            _productAttributeRecordService = productAttributeRecordService;
            _productAttributeRecordFactory = productAttributeRecordFactory;
            _productBomFactory = productBomFactory;
            _pictureService = pictureService;
            _pictureMappingService = pictureMappingService;
            _localizedEntityService = localizedEntityService;
            _localizationService = localizationService;
            _staticCacheManager = staticCacheManager;
            _workContext = workContext;
            _productSettings = productSettings;
            _productCategoryModelFactory = productCategoryModelFactory;
            _supplierProductFactory = supplierProductFactory;
            _localizedModelFactory = localizedModelFactory;
        }

        #region Utility

        /// <summary>
        /// Prepare product model
        /// </summary>
        /// <param name="model">Product model</param>
        /// <param name="product">Product</param>
        /// <returns>Product model</returns>
        public virtual async Task<ProductModel> PrepareProductModelAsync(ProductModel model, string systemName, Product product)
        {
            // On create the category comes from the system name; on edit this result is replaced
            // by the product's own category, so systemName only matters when product is null.
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(systemName);
            // Stays null on create; only on edit is a callback handed to
            // PrepareLocalizedModelsAsync to fill each language's name, short content and
            // description.
            Func<ProductLocalizedModel, int, Task> localizedModelConfiguration = null;
            if (product == null)
            {
                //for create
                model.Published = true;
                // New products start published with display order 20; on edit these come from the
                // entity through the mapping below instead.
                model.DisplayOrder = 20;
            }
            else
            {
                //for edit
                localizedModelConfiguration = async (locale, languageId) =>
                {
                    // Runs once per language when PrepareLocalizedModelsAsync invokes the
                    // callback, reading the product's stored value of each of the three fields
                    // that UpdateLocalesAsync later writes back.
                    locale.ProductName = await _localizationService.GetLocalizedAsync(product, entity => entity.ProductName, languageId, false, false);
                    locale.ShortContent = await _localizationService.GetLocalizedAsync(product, entity => entity.ShortContent, languageId, false, false);
                    locale.Description = await _localizationService.GetLocalizedAsync(product, entity => entity.Description, languageId, false, false);
                };
                productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
                // The passed-in model is discarded here and a fresh one mapped from the entity, so
                // anything the caller set on model before an edit is lost; every later step fills
                // this new instance.
                model = product.ToModel<ProductModel>();
                // Gids travel as 32 hex digits without hyphens ("N" format), the form
                // PostProductModelAsync turns back into a Guid with ToGuid.
                model.Gid = product.Gid.ToString("N");
                model.ProductCategoryGid = productCategory.Gid.ToString("N");

                // Existing pictures come back with Status 2, which PostProductModelAsync ignores,
                // so only pictures the client marks 1 or 3 change on save.
                model.Pictures = await PrepareProductPicturesAsync(product);

                // The brand dropdown is preselected only for categories with brands enabled; a
                // brand that can't be found leaves SelectedBrand unset.
                if (productCategory.BrandEnable)
                {
                    var brand = await _brandService.GetEntityByIdAsync(product.BrandId);
                    if(brand != null)
                    {
                        // Value holds the brand's integer id as text, which PostProductModelAsync
                        // parses back with int.Parse.
                        model.SelectedBrand = new SelectListItem()
                        {
                            Text = brand.BrandName,
                            Value = brand.Id.ToString()
                        };
                    }
                }
            }
            // 分类相关
            if (productCategory != null)
            {
                // BOM slots and attributes are built from the category's definitions, each paired
                // with this product's current choice; on create product is null and no stored
                // values are read.
                model.Boms = await PrepareProductCategoryBomsAsync(productCategory.Id, product);
                model.Attributes = await PrepareAttributeModelAsync(productCategory.Id, product);
                // Must be set before PrepareCategoryBreadCrumbAsync, which on create looks the
                // category up by this Gid.
                model.ProductCategoryGid = productCategory.Gid.ToString("N");
                model.ProductSettings = _productSettings;
                // Category parameters such as labels and enable flags are attached so the form can
                // show or hide sections.
                model.CategoryParas = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategory.Id);

                await PrepareCategoryBreadCrumbAsync(model, product);
                if (productCategory.SupplierEnable)
                {
                    // Suppliers are loaded only for an existing product;
                    // PrepareSelectedSuppliersAsync returns at once on create.
                    await PrepareSelectedSuppliersAsync(model, product);
                }
            }

            // 多语言相关
            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);
            // 下拉菜单数据
            model.ProductCategoryList = await _productCategoryModelFactory.PrepareProductCategoryCascaderListAsync();
            // product?.ProductCategoryId is null on create and the product's category id on edit.
            model.SelectProductCategory = await _productCategoryModelFactory.PrepareSelectedProductCategoryCascader(product?.ProductCategoryId);
            // The returned model is the mapped instance on edit, not the one the caller passed.
            return model;
        }
        /// <summary>
        /// 处理商品提交的信息
        /// </summary>
        /// <param name="model">提交的商品模型</param>
        /// <param name="method">提交的方法(1:添加，2:修改)</param>
        /// <returns></returns>
        public virtual async Task<ProductModel> PostProductModelAsync(ProductModel model, SubmitMethod method = SubmitMethod.Create, bool isCustomerProduct = false)
        {
            // The last entry of the cascader selection is taken as the product's category; an
            // empty selection yields an empty string, which is handed to ToGuid as is.
            var productCategoryGuid = model.SelectProductCategory.Length == 0 ? "" : model.SelectProductCategory[^1]; // ^1 是获取最后一个
            var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(productCategoryGuid.ToGuid());

            // 判断商品编号是否生成
            if (productCategory.AutoProductNoEnabled && string.IsNullOrWhiteSpace(model.ProductNo))
            {
                // A number is generated only when the category auto-numbers and the form left it
                // blank; the category prefix plus a hyphen is the base, so prefix "BT" passes
                // "BT-".
                model.ProductNo = await _productService.GenerateNewProductNoAsync(productCategory.ProductNoPre + "-");
            }
            // No brand selected gives 0; a non-numeric Value makes int.Parse throw
            // FormatException.
            int brandId = model.SelectedBrand == null ? 0 : int.Parse(model.SelectedBrand?.Value ?? "0");
            Product product;
            if (method == SubmitMethod.Create)
            {
                // A new Gid is issued and both timestamps take the same UTC moment;
                // UpdateFieldRecord is set on both the create and the edit path.
                product = model.ToEntity<Product>();
                product.Gid = Guid.NewGuid();
                product.ProductCategoryId = productCategory.Id;
                product.BrandId = brandId;
                product.UpdateFieldRecord = true;
                product.ModifiedUtc = DateTime.UtcNow;
                product.CreatedUtc = DateTime.UtcNow;
                await _productService.InsertAsync(product);
            }
            else
            {
                // The entity is loaded by the Gid the edit form carried back.
                product = await _productService.GetProductByGuidAsync(model.Gid.ToGuid());
                
                // Old weights are captured before ToEntity overwrites them, so
                // UpdateProductWeightAsync can compare and walk up to parent products only when
                // one of them changed.
                decimal originalWeight = product.Weight;
                decimal originalNetWeight = product.NetWeight;

                // Maps the posted fields onto the loaded entity; brand, the refresh flag and the
                // modified time are then set explicitly.
                product = model.ToEntity(product);
                product.BrandId = brandId;
                product.UpdateFieldRecord = true;
                product.ModifiedUtc = DateTime.UtcNow;
                if (isCustomerProduct)
                {
                    // Saving through the customer path clears Audited; the same flag is passed on
                    // to the BOM update below.
                    product.Audited = false;
                }
                await _productService.UpdateAsync(product);
                // The product is saved first so the parents' recalculation reads its new weights;
                // UpdateParentProductInfoAsync then flags every ancestor for a field-record
                // refresh.
                await UpdateProductWeightAsync(product, originalWeight, originalNetWeight);
                await UpdateParentProductInfoAsync(product.Id);
            }
            // 处理语言信息
            await UpdateLocalesAsync(product, model);
            // 处理BOM与属性信息
            var boms = model.Boms?.ToList() ?? new List<BomFormModel>();
            // BOM lines are written before attribute records, and the same BOM list is handed to
            // the attribute step; a missing list becomes empty rather than null.
            await _productBomFactory.InsertOrUpdateProductBomAsync(product.Id, boms, isCustomerProduct);
            await _productAttributeRecordFactory.InsertOrUpdateProductAttributeRecordAsync(product.Id, model.Attributes?.ToList() ?? new List<AttributeModel>(), boms);
            // 处理图片信息
            foreach (var su in model.Pictures)
            {
                // Status 1 uploads a new file and maps it to the product, 3 deletes the picture by
                // Gid; 2, set for pictures that already exist, and any other value leave the
                // picture alone.
                switch (su.Status)
                {
                    // add
                    case 1:
                        // An add entry without a file is skipped.
                        if (su.File != null)
                        {
                            await _pictureMappingService.InsertAsync(product, su.File);
                        }
                        break;
                    // remove
                    case 3:
                        // Deletion goes through the picture service by the picture's own Gid, the
                        // value PrepareProductPicturesAsync sent to the client.
                        await _pictureService.DeleteAsync(su.Gid.ToGuid());
                        break;
                }
            }
            // After the changes the first remaining mapping becomes the product's main picture;
            // with no pictures left PictureId keeps its old value.
            var productPictureList = await _pictureMappingService.GetListAsync(product);
            if (productPictureList.Count > 0)
            {
                product.PictureId = productPictureList[0].PictureId;
                // The product is saved a second time only to store the new PictureId.
                await _productService.UpdateAsync(product);
            }
            // Returns the same model with Gid filled in, so a create call gets the new product's
            // Gid back.
            model.Gid = product.Gid.ToString("N");
            return model;
        }
        /// <summary>
        /// Prepare product list pre model
        /// </summary>
        /// <param name="preModel">Product list pre model</param>
        /// <param name="productCategoryId">Product category identifier</param>
        /// <returns>Product list pre model</returns>
        public virtual async Task<ProductListPreModel> PrepareProductListPreModelAsync(ProductListPreModel preModel,
            int productCategoryId, bool forExcel = false)
        {

            // Without a category the header is a fixed four-column list for all products;
            // otherwise the columns follow the category's settings. Each Field must match a key
            // PrepareProductPagedListModelAsync puts into the row dictionaries, since
            // ExportToExcelAsync looks cell values up by Field.
            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            var tableOptions = new List<TableOptionsModel>();
            if (productCategory == null)
            {
                // These fixed columns line up with the four keys the row builder fills when no
                // category is given: gid aside, productNo, productName, productCategoryName and
                // published.
                preModel.SystemName = "product_list";
                preModel.PanelHeadTitle = "商品列表";
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "productNo",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.productNo"),
                    FieldType = "text"
                });
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "productName",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.productName"),
                    FieldType = "text"
                });
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "productCategoryName",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.productCategoryName"),
                    FieldType = "text"
                });
                // In Excel the published column is text, because the row builder writes words
                // instead of a bool there; on screen it uses the boolean type.
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "published",
                    Header = await _localizationService.GetResourceAsync("common.published"),
                    FieldType = forExcel ? "text" : "boole"
                });
            }
            else
            {
                // 获取子分类数据，用于表头
                var productCategoryBoms = await _productCategoryBomService.GetListAsync(productCategoryId);
                // Passes null for Excel and true otherwise; the row builder uses the same
                // argument, so headers and row values come from the same attribute list. Page size
                // int.MaxValue fetches every attribute in one page.
                var productAttributes = await _productCategoryAttributeService.GetPagedListAsync(productCategoryId, forExcel ? null : true, 0, int.MaxValue, false);

                preModel.SystemName = productCategory.SystemName;
                // The category is loaded a second time only for its localized name; it is the same
                // record as productCategory above.
                preModel.PanelHeadTitle = await _localizationService.GetLocalizedAsync(await _productCategoryService.GetEntityByIdAsync(productCategoryId), x => x.Name, includeGlobalInfo: true);

                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "productNo",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.productNo"),
                    FieldType = "text"
                });
                // The name column appears only for categories that enable product names, matching
                // the row builder's same check.
                if (productCategory.ProductNameEnable)
                {
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "productName",
                        Header = await _localizationService.GetResourceAsync("products.product.fields.productName"),
                        FieldType = "text"
                    });
                }
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "productCategoryName",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.productCategoryName"),
                    FieldType = "text"
                });
                if (productCategory.BrandEnable)
                {
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "brandName",
                        Header = await _localizationService.GetResourceAsync("products.product.fields.brandName"),
                        FieldType = "text"
                    });
                }

                // Each category BOM slot becomes a column keyed by the system name of the category
                // the slot draws products from; auto-created slots are typed as booleans.
                foreach (var productCategoryBom in productCategoryBoms)
                {
                    var systemName = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId)
                        .GetAsync(m => m.SystemName);
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = systemName,
                        Header = await _localizationService.GetLocalizedAsync(productCategoryBom, x => x.Name, includeGlobalInfo: true),
                        FieldType = productCategoryBom.AutoCreate ? "boole" : "text"
                    });
                }
                // Attribute columns use the attribute Key as Field and the control type name in
                // lower case as the type, so a TextBox attribute gives "textbox".
                foreach (var productAttribute in productAttributes)
                {
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = productAttribute.Key,
                        Header = await _localizationService.GetLocalizedAsync(productAttribute, x => x.Name, includeGlobalInfo: true),
                        FieldType = productAttribute.AttributeControlType.ToString().ToLower()
                    });
                }

                // The supplier column is added for both the screen and Excel, but the row builder
                // fills productSuppliers only for Excel.
                if (productCategory.SupplierEnable)
                {
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "productSuppliers",
                        Header = "供应商",
                        FieldType = "text"
                    });
                }

                // Size, weight, net weight, price, cost, Sku, display order and remark columns
                // exist only in the Excel header; the on-screen list never shows them.
                if (forExcel)
                {

                    // Picks the size header from the category's size mode; any other mode yields
                    // an empty string and the size column is left out.
                    var productSizeHeader = productCategory.ProductSizeType switch
                    {
                        ProductSizeType.LengthWidthHeight => "长宽高",
                        ProductSizeType.LengthWidth => "长宽",
                        ProductSizeType.Capacity => "容量",
                        _ => ""
                    };

                    if (!string.IsNullOrEmpty(productSizeHeader))
                    {
                        tableOptions.Add(new TableOptionsModel()
                        {
                            Field = "productSize",
                            Header = productSizeHeader,
                            FieldType = "text"
                        });
                    }
                    // Weight and net weight headers use the category's configurable labels rather
                    // than fixed text.
                    if(productCategory.WeightEnable)
                    {
                        tableOptions.Add(new TableOptionsModel()
                        {
                            Field = "weight",
                            Header = productCategory.WeightLabel,
                            FieldType = "decimal"
                        });
                    }
                    if (productCategory.NetWeightEnable)
                    {
                        tableOptions.Add(new TableOptionsModel()
                        {
                            Field = "netWeight",
                            Header = productCategory.NetWeightLabel,
                            FieldType = "decimal"
                        });
                    }
                    // Price and cost are typed decimal, though the row builder stores them as
                    // formatted money strings.
                    if (productCategory.PriceEnable) {
                        tableOptions.Add(new TableOptionsModel()
                        {
                            Field = "price",
                            Header = "价格",
                            FieldType = "decimal"
                        });
                    }
                    if (productCategory.ProductCostEnable)
                    {
                        tableOptions.Add(new TableOptionsModel()
                        {
                            Field = "productCost",
                            Header = "成本",
                            FieldType = "decimal"
                        });
                    }
                    // The Sku column, like its row value, shows the category's Sku setting, not a
                    // per-product value.
                    if (productCategory.StockEnable)
                    {
                        tableOptions.Add(new TableOptionsModel()
                        {
                            Field = "sku",
                            Header = "Sku编码",
                            FieldType = "text"
                        });
                    }
                    // Display order and remark are always present in Excel exports of a category,
                    // so such a header has at least five entries.
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "displayOrder",
                        Header = "显示序号",
                        FieldType = "number"
                    });
                    tableOptions.Add(new TableOptionsModel()
                    {
                        Field = "description",
                        Header = "备注",
                        FieldType = "text"
                    });
                }

                // Published is always the last column in both branches.
                tableOptions.Add(new TableOptionsModel()
                {
                    Field = "published",
                    Header = await _localizationService.GetResourceAsync("common.published"),
                    FieldType = forExcel ? "text" : "boole"
                });
            }
            preModel.HeaderData = tableOptions;
            return preModel;
        }
        /// <summary>
        /// Prepare paged product list model
        /// </summary>
        /// <param name="model">Product list model</param>
        /// <param name="productCategoryId">Product category identifier</param>
        /// <param name="productPagedList">Product paged list</param>
        /// <returns>Product paged list model</returns>
        public virtual async Task<ProductPagedListModel> PrepareProductPagedListModelAsync(ProductPagedListModel model,
            int productCategoryId, IPagedList<Product> productPagedList, bool forExcel = false)
        {
            // 获取语言
            var language = await _workContext.GetWorkingLanguageAsync();
            // Loaded once for the whole page; null selects the basic all-categories row layout.
            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            // Each product becomes a dictionary keyed by the header Fields from
            // PrepareProductListPreModelAsync; SelectAwait runs the lambda per product and
            // ToListAsync gathers the rows in page order.
            model.DataSource = await productPagedList.SelectAwait(async (product) =>
            {
                // 处理商品数据
                var productData = new Dictionary<string, object>
                {
                    {"gid", product.Gid.ToString("N")},
                    {"productNo", product.ProductNo },
                };
                // 获取字段值
                var productFields = await _productFieldRecordService.GetListAsync(product.Id, language.Id);
                // The brand is fetched for every product, but it is read only when the category
                // enables brands.
                var productBrand = await _brandService.GetEntityByIdAsync(product.BrandId);
                // Each row looks up its own product's category name, so an all-categories list can
                // show different names per row.
                productData.Add("productCategoryName", await _localizationService.GetLocalizedAsync(await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId), x => x.Name, includeGlobalInfo: true));
                // For Excel the published flag becomes the text 显示 or 禁用; otherwise the bool is
                // stored as is.
                productData.Add("published", forExcel ? product.Published ? "显示" : "禁用" : product.Published);
                if (productCategory == null)
                {
                    // 未指定分类时，只显示基本信息
                    productData.Add("productName", await _localizationService.GetLocalizedAsync(product, x => x.ProductName, includeGlobalInfo: true));
                }
                else
                {
                    // 指定分类下的产品，显示所有必须显示的信息
                    var productCategoryBoms = await _productCategoryBomService.GetListAsync(productCategoryId);
                    // 获取该分类下的字段
                    var productAttributes = await _productCategoryAttributeService.GetPagedListAsync(productCategoryId, forExcel ? null : true, 0, int.MaxValue, false);
                    // Dictionary.Add throws on a key that is already present, so BOM keys,
                    // attribute keys and the fixed names used here must all differ.
                    if (productCategory.ProductNameEnable)
                    {
                        productData.Add("productName", await _localizationService.GetLocalizedAsync(product, x => x.ProductName, includeGlobalInfo: true));
                    }
                    if (productCategory.BrandEnable)
                    {
                        productData.Add("brandName", productBrand == null ? "" : await _localizationService.GetLocalizedAsync(productBrand, x => x.BrandName, includeGlobalInfo: true));
                    }
                    // The key from GetKeyByProductCategoryBomIdAsync selects the stored field
                    // record; a slot with no record gets null.
                    foreach (var productCategoryBom in productCategoryBoms)
                    {
                        var key = await _productCategoryBomService.GetKeyByProductCategoryBomIdAsync(productCategoryBom.Id);
                        productData.Add(key, productFields.Find(field => field.Key.Equals(key))?.Value);
                    }
                    foreach (var productAttribute in productAttributes)
                    {
                        string value = productFields.Find(field => field.Key.Equals(productAttribute.Key))?.Value;
                        // Association picture values hold a path; only the file name is used to
                        // find the picture, and its alt text is shown instead when found.
                        if (productAttribute.AttributeControlType == AttributeControlType.AssociationPicture)
                        {
                            // A value with no matching picture is kept as the stored path.
                            var associationPicture = await _pictureService.GetPictureByFilenameAsync(System.IO.Path.GetFileName(value));
                            if (associationPicture != null) value = associationPicture.AltAttribute;
                        }
                        productData.Add(productAttribute.Key, value);
                    }

                    if (forExcel)
                    {

                        if (productCategory.SupplierEnable)
                        {
                            // Supplier names appear only in Excel rows, joined into one string by
                            // PrepareProductSuppliersAsync.
                            productData.Add("productSuppliers", await PrepareProductSuppliersAsync(product));
                        }
                        // Same size text as the detail page, except unknown modes give "-".
                        // Example: Length 12.5, Width 3, Height 20 with unit cm gives "12.5 × 3 ×
                        // 20 cm"; Capacity reads Length alone.
                        var productSize = productCategory.ProductSizeType switch
                        {
                            ProductSizeType.LengthWidthHeight => $"{product.Length.ToString("#0.##")} × {product.Width.ToString("#0.##")} × {product.Height.ToString("#0.##")} {productCategory.ProductSizeSku}",
                            ProductSizeType.LengthWidth => $"{product.Length.ToString("#0.##")} × {product.Width.ToString("#0.##")} {productCategory.ProductSizeSku}",
                            ProductSizeType.Capacity => $"{product.Length.ToString("#0.##")} {productCategory.ProductSizeSku}",
                            _ => "-"
                        };
                        
                        productData.Add("productSize", productSize);
                        if (productCategory.WeightEnable)
                        {
                            // "#0.##" keeps at most two decimals and drops trailing zeros, so 2.50
                            // shows as "2.5" and 3 as "3".
                            productData.Add("weight", product.Weight.ToString("#0.##"));
                        }
                        if (productCategory.NetWeightEnable)
                        {
                            productData.Add("netWeight", product.NetWeight.ToString("#0.##"));
                        }
                        if (productCategory.PriceEnable)
                        {
                            // Money is written with the fixed ¥ symbol here, while the detail and
                            // item models use the default currency code.
                            productData.Add("price", product.Price.MoneyToString(false, "¥", false));
                        }
                        if (productCategory.ProductCostEnable)
                        {
                            productData.Add("productCost", product.ProductCost.MoneyToString(false, "¥", false));
                        }
                        if (productCategory.StockEnable)
                        {
                            productData.Add("sku", productCategory.Sku);
                        }
                        // Display order is stored as text, matching the other Excel values.
                        productData.Add("displayOrder", product.DisplayOrder.ToString());
                        productData.Add("description", product.Description);
                    }
                }
                return productData;
            }).ToListAsync();
            model.LoadPagedList(productPagedList);
            return model;
        }
        /// <summary>
        /// Prepare product detail model
        /// </summary>
        /// <param name="model">Product detail model</param>
        /// <param name="product">Product</param>
        /// <returns>Product detail model</returns>
        public virtual async Task<ProductDetailModel> PrepareProductDetailModelAsync(ProductDetailModel model, Product product)
        {
            // A null product gives a null model; otherwise the passed model is ignored and a new
            // one built.
            if (product == null)
                return null;
            var productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
            // Category parameters are read before the model is built and attached at the end.
            var categoryParas = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategory.Id);

            // 获取货币
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

            // Description is cut to 200 characters through CommonHelper.Truncate; weights show up
            // to three decimals followed by a space and the category's weight unit.
            model = new ProductDetailModel()
            {
                ProductGuid = product.Gid.ToString("N"),
                CategoryId = product.ProductCategoryId,
                SystemName = productCategory.SystemName,
                CategoryName = await _localizationService.GetLocalizedAsync(productCategory, x => x.Name, includeGlobalInfo: true),
                ProductNo = product.ProductNo,
                ProductName = product.ProductName,
                BrandName = (await _brandService.GetEntityByIdAsync(product.BrandId))?.BrandName,
                Description = CommonHelper.Truncate(product.Description, 200, true),
                Price = product.Price.MoneyToString(true, defaultCurrency.CurrencyCode, false),
                ProductCost = product.ProductCost.MoneyToString(true, defaultCurrency.CurrencyCode, false),
                Quantity = product.Quantity.ToString("#0.##"),
                SafeStockQuantity = product.SafeStockQuantity.ToString("#0.##"),
                WarningStockQuantity = product.WarningStockQuantity.ToString("#0.##"),
                MaxStockQuantity = product.MaxStockQuantity.ToString("#0.##"),
                Weight = product.Weight.ToString("#0.###") + " " + productCategory.WeightSku,
                NetWeight = product.NetWeight.ToString("#0.###") + " " + productCategory.WeightSku,
                Published = product.Published,
                Audited = product.Audited,
                DisplayOrder = product.DisplayOrder,
                UpdatedTime = product.ModifiedUtc.UtcDateTimeToString(),
                CreatedTime = product.CreatedUtc.UtcDateTimeToString()
            };
            // 处理尺寸数据
            switch (productCategory.ProductSizeType)
            {
                // Only the four listed modes set ProductSize; NoSetting gives "-", and any other
                // value leaves it unset.
                case ProductSizeType.LengthWidthHeight:
                    model.ProductSize = $"{product.Length.ToString("#0.##")} × {product.Width.ToString("#0.##")} × {product.Height.ToString("#0.##")} {productCategory.ProductSizeSku}";
                    break;
                case ProductSizeType.LengthWidth:
                    model.ProductSize = $"{product.Length.ToString("#0.##")} × {product.Width.ToString("#0.##")} {productCategory.ProductSizeSku}";
                    break;
                case ProductSizeType.Capacity:
                    model.ProductSize = $"{product.Length.ToString("#0.##")} {productCategory.ProductSizeSku}";
                    break;
                case ProductSizeType.NoSetting:
                    model.ProductSize = "-";
                    break;
            }
            // BOM slots and attributes come from the category definitions, suppliers as one joined
            // string, pictures as a list filled last.
            model.ProductBoms = await PrepareProductBomsAsync(product);
            model.ProductAttributes = await PrepareProductAttributesAsync(product);
            model.ProductSuppliers = await PrepareProductSuppliersAsync(product);

            model.CategoryParas = categoryParas;
            await PrepareProdctPictureListAsync(model, product);
            return model;
        }
        /// <summary>
        /// 自动计算商品的重量，递归函数
        /// </summary>
        /// <param name="productId">商品Id</param>
        /// <returns></returns>
        public virtual async Task AutoCalculateWeightAsync(int productId)
        {
            // Recomputes a product's weights as the sum over its direct BOM lines of child weight
            // times quantity; it does not recurse itself, UpdateProductWeightAsync drives the walk
            // upward. Example: lines of 2.5 × 4 and 1.2 × 1 give 11.2.
            var baseProduct = await _productService.GetEntityByIdAsync(productId);
            if (baseProduct == null) return;
            var category = await _productCategoryService.GetEntityByIdAsync(baseProduct.ProductCategoryId);
            // Categories without automatic weight keep their manually entered weights.
            if (!category.AutoCalculateWeightEnable) return;
            // Both sums start at zero, so a product with no BOM lines ends with weight 0 when
            // automatic weight is on.
            decimal weight = 0, netWeight = 0;
            var productBoms = await _productBomService.GetListAsync(productId);
            foreach (var productBom in productBoms)
            {
                var product = await _productService.GetEntityByIdAsync(productBom.ProductId);
                weight += product.Weight * productBom.Number;
                netWeight += product.NetWeight * productBom.Number;
            }
            baseProduct.Weight = weight;
            baseProduct.NetWeight = netWeight;
            // Both weights are saved in one update, overwriting whatever was entered by hand.
            await _productService.UpdateAsync(baseProduct);
        }

        public virtual async Task<Dictionary<string, int>> GetSupplierDicAsync(int productId)
        {
            // Maps supplier name to id for the suppliers linked to the product.
            var supplierProductList = await _supplierProductService.GetListByProductIdAsync(productId);
            // Keyed by supplier name, so of two suppliers with the same name only the first is kept.
            Dictionary<string, int> dic = new();
            foreach (var supplierProduct in supplierProductList)
            {
                dic.TryAdd((await _supplierService.GetEntityByIdAsync(supplierProduct.SupplierId)).SupplierName, supplierProduct.SupplierId);
            }
            return dic;
        }

        /// <summary>
        /// Falls back to the default image path when the product has no mapped pictures.
        /// </summary>
        public virtual async Task<string> GetProductPictureUrlAsync(int productId)
        {
            var product = await _productService.GetEntityByIdAsync(productId);
            var pictureUrl = "/images/default-image.png";
            var picturesMappings = await _pictureMappingService.GetListAsync(product);
            if (picturesMappings.Count() > 0)
            {
                // Only the first mapping's picture is used.
                pictureUrl = await _pictureService.GetPictureUrlAsync(picturesMappings.FirstOrDefault().PictureId);
            }
            return pictureUrl;
        }
        /// <summary>
        /// Builds item models one after another in list order; each does several lookups, so the
        /// cost grows with the list.
        /// </summary>
        public virtual async Task<IList<ProductItemModel>> GetProductItemListAsync(IList<Product> productList)
        {
            List<ProductItemModel> productItemList = new();
            foreach (var product in productList)
            {
                productItemList.Add(await PrepareProductItemModelAsync(product));
            }
            return productItemList;
        }


        /// <summary>
        /// Builds the summary card for a product: money in the default currency code, quantity with
        /// the category's Sku text appended, parameters from GetProductParaInfoAsync and one
        /// ProductParaModel per line of the calculated sub-BOM list.
        /// </summary>
        public virtual async Task<ProductItemModel> PrepareProductItemModelAsync(Product product)
        {
            // 获取货币
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();
            // CategoryName uses the raw category name here, not a localized one.
            var productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);

            var productItemModel = new ProductItemModel()
            {
                ProductGuid = product.Gid.ToString("N"),
                CategoryName = productCategory.Name,
                ProductNo = product.ProductNo,
                ProductName = product.ProductName,
                ProductPictureUrl = "",
                Quantity = product.Quantity.ToString("#0.##") + productCategory.Sku,
                Price = product.Price.MoneyToString(false, defaultCurrency.CurrencyCode, false),
                ProductCost = product.ProductCost.MoneyToString(false, defaultCurrency.CurrencyCode, false),
                ParaInfo = await GetProductParaInfoAsync(product)
            };
            // Each BOM line's Number becomes that child's displayed quantity.
            var productBomList = await _productBomService.CalculateSubProductBomListAsync(product.Id, false);
            foreach (var productBom in productBomList)
            {
                // The child product is loaded by id for each line before its parameter model is
                // built.
                var productParaModel = await PrepareProductParaModelAsync(await _productService.GetEntityByIdAsync(productBom.ProductId), productBom.Number);
                productItemModel.ProductParaModelBomList.Add(productParaModel);
            }
            return productItemModel;
        }

        /// <summary>
        /// Looks up the category BOM marked BasicConfig for the model's category; when the category
        /// has none the model comes back untouched.
        /// </summary>
        public virtual async Task<ProductModel> SetDefaultProductBomAsync(ProductModel model, Product bomProduct)
        {
            var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(model.ProductCategoryGid.ToGuid());
            
            // Find returns the first slot with BasicConfig set, so only one is considered.
            var basicConfigBom = (await _productCategoryBomService.GetProductCategoryBomListAsync(productCategory.Id))
                .ToList()
                .Find(cb => cb.BasicConfig);
            if (basicConfigBom == null)
            {
                // 该商品分类的BOM没有基础配置
                return model;
            }
            var bomModelName = EllevikProductDefaults.ProductCategoryBomControlModelName(basicConfigBom.Id);

            return model;
        }
        #region 导入导出

        /// <summary>
        /// 从Excel表格中导入产品数据
        /// </summary>
        /// <param name="productCategoryId">产品分类的Id</param>
        /// <param name="dataList">表格单元格数据</param>
        /// <returns>导入的产品数量</returns>
        public virtual async Task<int> ImportFromExcelAsync(int productCategoryId, List<ExcelCellInfo> dataList)
        {
            // Imports rows of one category in two passes. The first pass builds a Product per row
            // from the title row, creates or updates it and records accepted rows; the second
            // rereads accepted rows by product number to write attribute records and supplier
            // links. tempProductList holds one entry per distinct product number and its count is
            // the result.
            var tempProductList = new List<Product>();
            var acceptedRows = new List<int>();
            // Row 1 holds titles and data starts at row 2, so a sheet whose highest row index is 1
            // imports nothing; an empty dataList makes Max throw.
            var rows = dataList.Max(d => d.RowIndex);
            if (rows <= 1) return 0;
            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            // The category parameters supply the labels for the product number, weight and net
            // weight columns, which are matched after the fixed titles.
            var productCatgoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategoryId);
            if (productCategory == null) return 0;
            // Attribute and BOM definitions are loaded once and matched by name against the titles
            // in both passes.
            var productAttributes = (await _productCategoryAttributeService.GetListByProductCategoryIdAsync(productCategory.Id)).ToList();
            var bomList = (await _productCategoryBomService.GetProductCategoryBomListAsync(productCategory.Id)).ToList();


            // 第一行为标题
            var titles = dataList.FindAll(d => d.RowIndex == 1);
            for (int i = 2; i <= rows; i++)
            {
                var product = new Product();
                // Cells are gathered per row by RowIndex, so a row with no cells still yields a
                // Product that fails the check below.
                var rowDatas = dataList.FindAll(d => d.RowIndex == i);
                foreach (var title in titles)
                {
                    // A missing cell is read as an empty string.
                    var rowData = rowDatas.Find(rd => rd.ColumnIndex == title.ColumnIndex)?.Value ?? "";
                    switch (title.Value)
                    {
                        case "商品分类":
                            // The row must name this category exactly; otherwise ProductCategoryId
                            // stays 0 and the row is dropped by the check after the loop. continue
                            // here only moves on to the next title.
                            if (!productCategory.Name.Equals(rowData))
                            {
                                continue;
                            }
                            product.ProductCategoryId = productCategory.Id;
                            break;
                        case "商品名称":
                            product.ProductName = rowData;
                            break;
                        case "品牌":
                            // Brand is resolved by name only for brand-enabled categories; an
                            // unknown name leaves BrandId unset. BrandId is not copied onto
                            // existing products below, so this affects only new ones.
                            if (productCategory.BrandEnable && !string.IsNullOrWhiteSpace(rowData))
                            {
                                var brand = await _brandService.GetBrandByNameAsync(rowData);
                                if (brand != null)
                                {
                                    product.BrandId = brand.Id;
                                }
                            }
                            break;
                        case "供应商":
                            // An unknown supplier only skips the rest of this title's handling;
                            // supplier links are made in the second pass.
                            if ((await _supplierService.GetSupplierByNameAsync(rowData)) == null)
                            {
                                continue;
                            }
                            break;
                        case "价格":
                            {
                                // decimal.TryParse sets the out value to 0 when parsing fails, so
                                // a blank or text cell imports as 0; the same holds for cost and
                                // the three dimensions.
                                decimal price = 0;
                                decimal.TryParse(rowData, out price);
                                product.Price = price;
                                break;
                            }
                        case "成本":
                            {
                                decimal procost = 0;
                                decimal.TryParse(rowData, out procost);
                                product.ProductCost = procost;
                                break;
                            }
                        case "长度":
                            {
                                decimal length = 0;
                                decimal.TryParse(rowData, out length);
                                product.Length = length;
                                break;
                            }
                        case "宽度":
                            {
                                decimal width = 0;
                                decimal.TryParse(rowData, out width);
                                product.Width = width;
                                break;
                            }
                        case "高度":
                            {
                                decimal height = 0;
                                decimal.TryParse(rowData, out height);
                                product.Height = height;
                                break;
                            }
                        case "显示序号":
                        case "显示顺序":
                            {
                                // Two title spellings are accepted. TryParse writes 0 on failure,
                                // so a blank cell gives 0, not 20.
                                int order = 20;
                                int.TryParse(rowData, out order);
                                product.DisplayOrder = order;
                                break;
                            }
                        case "状态":
                            // Published only for the exact text 显示; new products are set to
                            // published when inserted below, so this value sticks only on existing
                            // products.
                            product.Published = rowData == "显示" ? true : false;
                            break;
                        case "备注":
                            product.Description = rowData;
                            break;
                    }

                    // Label checks run for every title after the switch, so a label equal to a
                    // fixed title is handled by both.
                    if (title.Value == productCatgoryPara.ProductNoLabel)
                    {
                        if (string.IsNullOrWhiteSpace(rowData))
                        {
                            if (productCatgoryPara.AutoProductNoEnabled)
                            {
                               
                                // A blank number is generated only when the category auto-numbers;
                                // the new cell is appended to dataList so the second pass, which
                                // rereads the row, can find it when the row had no cell in that
                                // column.
                                rowData = await _productService.GenerateNewProductNoAsync(productCategory.ProductNoPre + "-");
                                dataList.Add(new ExcelCellInfo() { RowIndex = i, ColumnIndex = title.ColumnIndex, CellReference = "", Value = rowData });
                            }
                        }
                        // A blank number is kept as blank when auto-numbering is off, and the row
                        // is then dropped below.
                        product.ProductNo = rowData;
                    }
                    if (title.Value == productCatgoryPara.WeightLabel)
                    {
                        decimal weight = 0;
                        decimal.TryParse(rowData, out weight);
                        product.Weight = weight;
                    }
                    if (title.Value == productCatgoryPara.NetWeightLabel)
                    {
                        decimal netWeight = 0;
                        decimal.TryParse(rowData, out netWeight);
                        product.NetWeight = netWeight;
                    }
                }
                // 相关性校验
                if (product.ProductCategoryId == 0 || string.IsNullOrWhiteSpace(product.ProductNo))
                {
                    // 重要的字段不存在，不加入商品
                    continue;
                }
                // Existing products are matched by number within the category.
                var dbProduct = await _productService.GetProductByProductNoAsync(product.ProductNo, product.ProductCategoryId);
                // Only the first row with a given number is saved; a later duplicate keeps its
                // fresh unsaved Product, whose Id stays 0, so its attribute writes below are
                // skipped as well.
                if (tempProductList.Find(p => p.ProductNo == product.ProductNo) == null)
                {
                    if (dbProduct == null)
                    {
                        // New products get a Gid and are inserted at once; the sheet's status is
                        // replaced by published and Deleted cleared.
                        product.Gid = Guid.NewGuid();
                        product.Published = true;
                        product.Deleted = false;
                        product.ModifiedUtc = DateTime.UtcNow;
                        product.CreatedUtc = DateTime.UtcNow;
                        await _productService.InsertAsync(product);
                    }
                    else
                    {
                        // Only these fields are copied onto an existing product; brand, product
                        // number and category stay as stored.
                        dbProduct.ProductName = product.ProductName;
                        dbProduct.Price = product.Price;
                        dbProduct.ProductCost = product.ProductCost;
                        dbProduct.Weight = product.Weight;
                        dbProduct.NetWeight = product.NetWeight;
                        dbProduct.Length = product.Length;
                        dbProduct.Width = product.Width;
                        dbProduct.Height = product.Height;
                        dbProduct.DisplayOrder = product.DisplayOrder;
                        dbProduct.Published = product.Published;
                        dbProduct.Description = product.Description;
                        dbProduct.ModifiedUtc = DateTime.UtcNow;
                        // product now points at the stored entity, so the attribute step below
                        // writes against its Id.
                        product = dbProduct;
                    }
                    // acceptedRows records the sheet row so the second pass handles exactly these
                    // rows.
                    tempProductList.Add(product);
                    acceptedRows.Add(i);
                }
                // 生成产品分类字段
                foreach (var title in titles)
                {
                    // Attribute columns are matched by attribute Name against the title text.
                    var productAttribute = productAttributes.Find(pa => pa.Name == title.Value);
                    if (productAttribute != null)
                    {
                        var rowData = rowDatas.Find(rd => rd.ColumnIndex == title.ColumnIndex)?.Value ?? "";
                        if (productAttribute.AttributeControlType == AttributeControlType.AssociationPicture)
                        {
                            // Picture attributes store a control name built from the cell text
                            // rather than the text itself.
                            rowData = EllevikProductDefaults.ProductAssoPictureControlName(rowData);
                        }
                        // Writes only for products with an id, which excludes unsaved duplicates.
                        if (product.Id != 0){
                            await _productAttributeRecordService.InsertOrUpdateAttributeRecordAsync(product.Id, productAttribute.Key, rowData, 0);
                        }
                            
                    }
                }
            }

                // Entries still without an id are inserted and the rest updated, which persists
                // the fields copied onto existing products in the first pass.
                await _productService.InsertAsync(tempProductList.FindAll(p => p.Id == 0));
                await _productService.UpdateAsync(tempProductList.FindAll(p => p.Id > 0));
    
            // Second pass over the same rows: reads the product number and supplier names, then
            // reloads the saved product.
            for (int i = 2; i <= rows; i++)
            {
                var productNo = "";
                // Rows are reread from dataList, so numbers generated in the first pass are
                // visible here.
                var rowDatas = dataList.FindAll(d => d.RowIndex == i);
                var supplierIdList = new List<int>();

                // 供应商相关
                foreach (var title in titles)
                {
                    var rowData = rowDatas.Find(rd => rd.ColumnIndex == title.ColumnIndex)?.Value ?? "";
                    if (title.Value == productCatgoryPara.ProductNoLabel)
                    {
                        productNo = rowData;
                    }
                    if (title.Value == "供应商" && !string.IsNullOrWhiteSpace(rowData))
                    {
                        // Supplier cells are comma-separated names; "A,B,,C" gives three names
                        // because empty entries are removed.
                        var supplierNameList = rowData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var supplierName in supplierNameList)
                        {
                            var supplier = await _supplierService.GetSupplierByNameAsync(supplierName);
                            if (supplier != null)
                            {
                                // Names with no matching supplier are dropped without error.
                                supplierIdList.Add(supplier.Id);
                            }
                        }
                    }
                }
                // Only rows accepted in the first pass are reloaded; a duplicate-number row isn't
                // in acceptedRows and is skipped.
                var product = acceptedRows.Contains(i) ? await _productService.GetProductByProductNoAsync(productNo, productCategory.Id) : null;

                if (product != null)
                {
                    foreach (var title in titles)
                    {
                        var productAttribute = productAttributes.Find(pa => pa.Name == title.Value);
                        if (productAttribute != null)
                        {
                            var rowData = rowDatas.Find(rd => rd.ColumnIndex == title.ColumnIndex)?.Value ?? "";
                            if (productAttribute.AttributeControlType == AttributeControlType.AssociationPicture)
                            {
                                rowData = EllevikProductDefaults.ProductAssoPictureControlName(rowData);
                            }
                            // Attribute records are matched by attribute Id here and created or
                            // overwritten, so a blank cell stores an empty value.
                            var record = await _productAttributeRecordService.GetProductAttributeRecordAsync(product.Id, productAttribute.Id);
                            if (record == null)
                            {
                                await _productAttributeRecordService.InsertAsync(new ProductAttributeRecord()
                                {
                                    ProductId = product.Id,
                                    ProductAttributeId = productAttribute.Id,
                                    Value = rowData
                                });
                            }
                            else
                            {
                                // An existing record's value is replaced outright.
                                record.Value = rowData;
                                await _productAttributeRecordService.UpdateAsync(record);
                            }

                        }
                    }

                    Dictionary<string, object> bomConfigDic = new();
                    foreach (var title in titles)
                    {
                        // 商品BOM的编辑
                        var bom = bomList.Find(m => m.Name == title.Value.Replace("编号",""));
                        // BOM columns are matched by name after removing 编号 from the title text.
                        if (bom != null)
                        {
                            var bomProductNo = rowDatas.Find(rd => rd.ColumnIndex == title.ColumnIndex)?.Value ?? "";
                            bomConfigDic.Add(EllevikProductDefaults.ProductCategoryBomControlModelName(bom.Id), bomProductNo);
                        }

                    }
                    // The supplier ids resolved above are handed over for each accepted row,
                    // including an empty array when none were found.
                    await _supplierProductFactory.InsertOrUpdateSupplierProductAsync(product, supplierIdList.ToArray());
                }
            }

            // Counts distinct product numbers accepted, new and updated together.
            return tempProductList.Count;
        }

        /// <summary>
        /// Builds the workbook from a template: title in row 1, headers in row 2 and data from row
        /// 3, using the same header and row builders as the on-screen list with forExcel set.
        /// </summary>
        public async Task<(byte[], string)> ExportToExcelAsync(int productCategoryId, IPagedList<Product> productPagedList)
        {
            var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);
            // The name carries the category name, or 所有分类 when no category is given, plus a local
            // timestamp to the hundredth of a second.
            var fileName = $"商品列表_{productCategory?.Name ?? "所有分类"}_{DateTime.Now.ToString("yyMMddHHmmssff")}.xlsx";
            var filePath = CommonHelper.DefaultFileProvider.MapPath("~/files/template/product.xlsx");
            var tempFile = CommonHelper.DefaultFileProvider.MapPath("~/files/download/" + fileName);
            // A file with the same name in the download folder is deleted; the workbook itself is
            // only returned as bytes.
            if (File.Exists(tempFile))
            {
                File.Delete(tempFile);
            }
            // 获取头数据
            var preModel = await PrepareProductListPreModelAsync(new ProductListPreModel(), productCategoryId, true);
            // 获取数据
            var model = await PrepareProductPagedListModelAsync(new ProductPagedListModel(), productCategoryId, productPagedList, true);
            // The cast relies on DataSource holding the List built by ToListAsync in
            // PrepareProductPagedListModelAsync.
            var dataList = (List<Dictionary<string, object>>)model.DataSource;
            int columnLength = preModel.HeaderData.Count();
            // The localized none text fills cells that have no value.
            var noneString = await _localizationService.GetResourceAsync("common.exportExcel.None");
            using var package = new ExcelPackage(new FileInfo(filePath));
            // The template is grown to fit: columns beyond two are inserted at column 2 copying
            // its style, and rows beyond one at row 3 copying row 3. Example: 7 headers and 10
            // products add 5 columns and 9 rows.
            var sheet = package.Workbook.Worksheets[0];
            // 处理表头
            if (columnLength > 2)
                sheet.InsertColumn(2, columnLength - 2, 2);
            if (dataList.Count > 1)
                sheet.InsertRow(3, dataList.Count - 1, 3);
            // 添加表头
            int preIndex = 1;
            // Header cells fill row 2 left to right in HeaderData order.
            foreach (var header in preModel.HeaderData)
            {
                sheet.Cells[2, preIndex].Value = header.Header;
                preIndex++;
            }
            // 添加数据
            int row = 3;
            foreach (var rowData in dataList)
            {
                preIndex = 1;
                foreach (var header in preModel.HeaderData)
                {
                    // A missing key, null or empty value shows the none text; each data row's
                    // height is set to 24.
                    sheet.Cells[row, preIndex].Value = rowData.TryGetValue(header.Field, out object value) && !string.IsNullOrEmpty(value?.ToString()) ? value : noneString;
                    sheet.Row(row).Height = 24;
                    preIndex++;
                }
                row++;
            }
            // 添加标题
            sheet.Cells[1, 1].Value = productCategory == null ? "商品列表" : $"{await _localizationService.GetLocalizedAsync(productCategory, x => x.Name, includeGlobalInfo: true)}商品列表";
            // Fewer than five columns get a wider minimum width: with the four all-categories
            // headers the minimum is 84 / 4 = 21. Export always passes forExcel, so a category
            // list has at least five headers and the division never sees zero.
            int minWidth = 6, maxWidth = 50;
            if (columnLength < 5)
            {
                minWidth = 84 / columnLength;
            }
            sheet.Cells.AutoFitColumns(minWidth, maxWidth);
            // The template file is only read; the returned bytes come from GetAsByteArray.
            return (package.GetAsByteArray(), fileName);
        }
        #endregion
        #region Private Functions
        /// <summary>
        /// Pairs each category BOM slot with the product's BOM line for that slot; on create no
        /// lines exist, so selectedProductId is 0.
        /// </summary>
        private async Task<IList<BomFormModel>> PrepareProductCategoryBomsAsync(int productCategoryId, Product product)
        {
            var productCategoryBoms = await _productCategoryBomService.GetListAsync(productCategoryId);
            List<ProductBom> productBoms = new();
            if (product != null)
            {
                var bomList = await _productBomService.GetListAsync(product.Id);
                productBoms = bomList.ToList();
            }
            return await productCategoryBoms.SelectAwait(async productCategoryBom =>
            {
                // Slots are matched by ProductCategoryBomId; a slot without a line gives 0.
                var selectedProductId = productBoms.Find(pb => pb.ProductCategoryBomId == productCategoryBom.Id)?.ProductId ?? 0;
                var selectedProduct = await _productService.GetEntityByIdAsync(selectedProductId);
                // Value depends on the slot: auto-created slots give a bool, true when a line
                // exists, for a toggle; others give the chosen product's number for a modal
                // picker, or an empty string. SwitchProductCategoryBomKey is the system name of
                // the category behind the controlling slot, or empty when none is set.
                return new BomFormModel()
                {
                    Name = await _localizationService.GetLocalizedAsync(productCategoryBom, x => x.Name, includeGlobalInfo: true),
                    Key = await _productCategoryService.GetEntityByIdAsync(
                        productCategoryBom.ProductCategoryId).GetAsync(m => m.SystemName),
                    Value = productCategoryBom.AutoCreate ? selectedProductId > 0 : (selectedProduct?.ProductNo ?? ""),
                    ProductCategoryBomId = productCategoryBom.Id,
                    IsRequired = productCategoryBom.MustSelect,
                    SwitchProductCategoryBomKey = productCategoryBom.SwitchdCategoryBomId == 0 ? "" :
                    await _productCategoryService.GetEntityByIdAsync(
                        await _productCategoryBomService.GetEntityByIdAsync(productCategoryBom.SwitchdCategoryBomId)
                        .GetAsync(m => m.ProductCategoryId)
                        ).GetAsync(m => m.SystemName),
                    ProductGid = selectedProduct == null ? "" : selectedProduct.Gid.ToString("N"),
                    ControlType = productCategoryBom.AutoCreate ? "toggle" : "modal",
                    BasicConfig = productCategoryBom.BasicConfig,
                };
            }).ToListAsync();
        }

        /// <summary>
        /// Builds one form entry per category attribute, filled with this product's record value
        /// and the choices from PrepareAttributeValueAsync.
        /// </summary>
        private async Task<IList<AttributeModel>> PrepareAttributeModelAsync(int productCategoryId, Product product)
        {
            // null is passed as the second filter argument here.
            var productCategoryAttributes = await _productCategoryAttributeService.GetListAsync(productCategoryId, null);

            List<ProductAttributeRecord> productAttributeRecords = new();
            if (product != null)
            {
                var productAttributeRecordList = await _productAttributeRecordService.GetListAsync(product.Id);
                productAttributeRecords = productAttributeRecordList.ToList();
            }

            return await productCategoryAttributes.SelectAwait(async attribute =>
            {
                // Records are matched by ProductAttributeId; an attribute without a record shows
                // an empty value.
                var record = productAttributeRecords.Find(pa => pa.ProductAttributeId == attribute.Id);
                return new AttributeModel()
                {
                    Name = await _localizationService.GetLocalizedAsync(attribute, x => x.Name, includeGlobalInfo: true),
                    Key = attribute.Key,
                    Value = await GetAttributeValueAsync(record),
                    IsRequired = attribute.IsRequired,

                    SwitchProductAttributeKey = attribute.SwitchProductAttributeId == 0 ? "" : (await _productCategoryAttributeService.GetEntityByIdAsync(attribute.SwitchProductAttributeId)).Key,
                    SwitchProductAttributeValue = attribute.SwitchProductAttributeValue,

                    SwitchProductCategoryBomKey = attribute.SwitchProductCategoryBomId == 0 ? "" :
                    await _productCategoryService.GetEntityByIdAsync(
                        await _productCategoryBomService.GetEntityByIdAsync(attribute.SwitchProductCategoryBomId)
                        .GetAsync(m => m.ProductCategoryId)
                        ).GetAsync(m => m.SystemName),

                    ControlType = attribute.AttributeControlType.ToString(),
                    Values = await PrepareAttributeValueAsync(attribute),
                };
            }).ToListAsync();
        }

        /// <summary>
        /// For association picture attributes each option's text is the picture URL and its value
        /// empty; other types show the localized option name with the option id as value.
        /// </summary>
        private async Task<IEnumerable<SelectListItem>> PrepareAttributeValueAsync(ProductCategoryAttribute attribute)
        {
            return await (await _productCategoryAttributeValueService.GetListAsync(attribute.Id)).SelectAwait(async cav =>
            {
                // IsPreSelected carries the option's default selection into the dropdown.
                var text = attribute.AttributeControlType == AttributeControlType.AssociationPicture ?
                     await _pictureService.GetPicUrlAsync(cav.PictureId) :
                     await _localizationService.GetLocalizedAsync(cav, x => x.Name, includeGlobalInfo: true);
                var value = attribute.AttributeControlType == AttributeControlType.AssociationPicture ?
                     "" : cav.Id.ToString();
                return new SelectListItem()
                {
                    Text = text,
                    Value = value,
                    Selected = cav.IsPreSelected
                };
            }).ToListAsync();
        }

        /// <summary>
        /// On create the category comes from the model's Gid, on edit from the product.
        /// </summary>
        private async Task PrepareCategoryBreadCrumbAsync(ProductModel model, Product product)
        {
            var productCategory = product == null ?
                await _productCategoryService.GetProductCategoryByGidAsync(model.ProductCategoryGid.ToGuid()) :
                await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
            model.ProductCategoryName = await _localizationService.GetLocalizedAsync(productCategory, x => x.Name, includeGlobalInfo: true);

        }
        /// <summary>
        /// Each selected supplier shows its name with its Gid as value; the supplier is fetched
        /// twice per entry.
        /// </summary>
        private async Task PrepareSelectedSuppliersAsync(ProductModel model, Product product)
        {
            if (product == null) return;
            var supplierProductList = await _supplierProductService.GetListByProductIdAsync(product.Id);
            model.SelectedSuppliers = await supplierProductList.SelectAwait(async sp =>
            {
                return new SelectListItem()
                {
                    Text = (await _supplierService.GetEntityByIdAsync(sp.SupplierId)).SupplierName,
                    Value = (await _supplierService.GetEntityByIdAsync(sp.SupplierId)).Gid.ToString("N")
                };
            }).ToListAsync();
        }
        /// <summary>
        /// Adds one entry per mapped picture to the detail model's existing list; the picture
        /// record is fetched once for each of the four attributes read.
        /// </summary>
        private async Task PrepareProdctPictureListAsync(ProductDetailModel model, Product product)
        {
            var pictursMappings = await _pictureMappingService.GetListAsync(product);
            foreach (var productPicture in pictursMappings)
            {
                model.ProductPictureList.Add(new PictureModel()
                {
                    Id = productPicture.Id,
                    PictureUrl = await _pictureService.GetPictureUrlAsync(productPicture.PictureId),
                    MimeType = (await _pictureService.GetPictureByIdAsync(productPicture.PictureId)).MimeType,
                    Filename = (await _pictureService.GetPictureByIdAsync(productPicture.PictureId)).Filename,
                    AltAttribute = (await _pictureService.GetPictureByIdAsync(productPicture.PictureId)).AltAttribute,
                    TitleAttribute = (await _pictureService.GetPictureByIdAsync(productPicture.PictureId)).TitleAttribute
                });
            }
        }

        /// <summary>
        /// Builds the parameter view of one BOM child with the given quantity; brand comes first,
        /// then attributes that pass their switch condition, then weights above zero.
        /// </summary>
        private async Task<ProductParaModel> PrepareProductParaModelAsync(Product product, decimal number)
        {
            var productAttributeRecordList = await _productAttributeRecordService.GetListByProductIdAsync(product.Id);
            var pictureUrl = "/images/default-image.png";
            var picturesMappings = await _pictureMappingService.GetListAsync(product);
            // The first mapped picture is the card image; with none the default image path stays.
            if (picturesMappings.Count() > 0)
            {
                pictureUrl = await _pictureService.GetPictureUrlAsync(picturesMappings.FirstOrDefault().PictureId);
            }
            var productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
            // 获取货币
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

            var brand = await _brandService.GetEntityByIdAsync(product.BrandId);

            var productParaModel = new ProductParaModel()
            {
                ProductGuid = product.Gid.ToString("N"),
                ProductNo = product.ProductNo,
                ProductName = product.ProductName,
                CategoryName = (await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId)).Name,
                Quantity = number.ToString("#0.##"),
                Price = product.Price.MoneyToString(false, defaultCurrency.CurrencyCode, false),
                ProductCost = product.ProductCost.MoneyToString(false, defaultCurrency.CurrencyCode, false),
                PictureUrl = pictureUrl
            };
            // Brand is listed only for brand-enabled categories, with 无品牌 when the product has
            // none.
            if (productCategory.BrandEnable)
            {
                productParaModel.ParaInfo.Add("品牌", brand == null ? "无品牌" : brand.BrandName);
            }

            // The records were loaded for this product already, so the filter keeps all of them.
            var productSpeList = productAttributeRecordList.ToList().FindAll(pav => pav.ProductId == product.Id);
            foreach (var productAttributeRecord in productSpeList)
            {
                var productAttribute = await _productCategoryAttributeService.GetEntityByIdAsync(productAttributeRecord.ProductAttributeId);
                // An attribute controlled by another is shown only when the controlling record
                // holds exactly SwitchProductAttributeValue; otherwise it is left out.
                if (productAttribute.SwitchProductAttributeId > 0)
                {
                    var pa = productAttributeRecordList.ToList().Find(pav => pav.ProductId == product.Id && pav.ProductAttributeId == productAttribute.SwitchProductAttributeId);
                    if (pa == null || pa.Value != productAttribute.SwitchProductAttributeValue) continue;
                }
                var key = productAttribute.Name;
                // Keys are attribute names; with two attributes of the same name the first wins,
                // and an attribute with the brand entry's name is dropped.
                var value = await new ParameterFormatter().ParseParameterValueAsync(productAttribute.AttributeControlTypeId, productAttributeRecord.Value, _pictureService, true);
                if (!productParaModel.ParaInfo.ContainsKey(key))
                    productParaModel.ParaInfo.Add(key, value);
            }

            // Weights of zero or less are left out; three decimals and the category's weight unit
            // are appended without a space.
            if (product.Weight > 0)
                productParaModel.ParaInfo.Add("毛重", product.Weight.ToString("#0.###") + productCategory.WeightSku);
            if (product.NetWeight > 0)
                productParaModel.ParaInfo.Add("净重", product.NetWeight.ToString("#0.###") + productCategory.WeightSku);
            return productParaModel;
        }

        /// <summary>
        /// Unlike PrepareProductParaModelAsync, attributes whose switch condition fails stay in
        /// with "-", and weights follow the category's enable flags and labels with two decimals.
        /// </summary>
        private async Task<Dictionary<string, object>> GetProductParaInfoAsync(Product product)
        {
            Dictionary<string, object> paraInfo = new();
            var categoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(product.ProductCategoryId);

            var productAttributeList = await _productCategoryAttributeService.GetListByProductCategoryIdAsync(product.ProductCategoryId);
            var productAttributeRecordList = await _productAttributeRecordService.GetListByProductIdAsync(product.Id);
            // The brand entry is added first, so an attribute of the same name is skipped later.
            if ((await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId)).BrandEnable)
            {
                // A missing brand gives a null value.
                paraInfo.Add("品牌", (await _brandService.GetEntityByIdAsync(product.BrandId))?.BrandName);
            }

            foreach (var productAttribute in productAttributeList)
            {
                var key = productAttribute.Name;
                var value = productAttributeRecordList.ToList().Find(pav => pav.ProductAttributeId == productAttribute.Id)?.Value;
                // The value is formatted before the switch check, then replaced by "-" if the
                // check fails.
                value = await new ParameterFormatter().ParseParameterValueAsync(productAttribute.AttributeControlTypeId, value, _pictureService, true);
                if (productAttribute.SwitchProductAttributeId > 0)
                {
                    var pa = productAttributeRecordList.ToList().Find(pav => pav.ProductAttributeId == productAttribute.SwitchProductAttributeId);
                    if (pa == null || pa.Value != productAttribute.SwitchProductAttributeValue)
                    {
                        value = "-";
                    }
                }
                if (!paraInfo.ContainsKey(key))
                    paraInfo.Add(key, value);
            }

            // The weight entries use Add, keyed by the category's labels.
            if (categoryPara.WeightEnable)
                paraInfo.Add(categoryPara.WeightLabel, product.Weight.ToString("#0.##") + categoryPara.WeightSku);
            if (categoryPara.NetWeightEnable)
                paraInfo.Add(categoryPara.NetWeightLabel, product.NetWeight.ToString("#0.##") + categoryPara.WeightSku);
            return paraInfo;
        }

        /// <summary>
        /// 根据规则生成产品编码
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private async Task GenerateProductNoAsync(Product product)
        {
            // Only products in category 15 are renumbered. The number starts from the product
            // number of the child in BOM slot 28 plus a hyphen; a pole code is inserted before the
            // last occurrence of that child's attribute 160 value with "+" removed, then four
            // colour codes, a 1 or 0 flag and a trailing 1 are appended.
            if (product.ProductCategoryId == 15)
            {
                var productId = product.Id;
                // 获取框架BOM的数据
                var bomFrame = await _productBomService.GetProductBomByCategoryBomIdAsync(28, productId);
                if (bomFrame == null) return;
                var bom_productId = bomFrame.ProductId;
                // With no child in that slot the method returns before changing anything.
                var productNo = (await _productService.GetEntityByIdAsync(bom_productId)).ProductNo + "-";

                // 获取负极步长
                var productAttributeRecords = (await _productAttributeRecordService.GetListByProductIdAsync(productId)).ToList();

                // 获取框架步长，用于分割出负极步长 （框架步长中有 + ）
                var lastFlag = (await _productAttributeRecordService.GetListByProductIdAsync(bom_productId)).ToList().Find(pav => pav.ProductAttributeId == 160)?.Value;
                lastFlag = lastFlag.Replace("+", "");
                // 切割出负极步长
                var lastFrameStep = productAttributeRecords.Find(pav => pav.ProductAttributeId == 165)?.Value;
                // Example: child number "X-60" gives "X-60-"; a flag "60" found at index 2 and a
                // pole value mapping to R give "X-R-60-".
                productNo = productNo.Insert(productNo.LastIndexOf(lastFlag), GetPoleCode(lastFrameStep) + "-");

                // 获取颜色
                int[] productAttributes = new int[] { 166, 167, 168, 173 };

                // Colour codes are appended in array order, one character each from GetColorCode.
                for (int i = 0; i < productAttributes.Length; i++)
                {
                    int productAttributeI = productAttributes[i];
                    productNo += GetColorCode(productAttributeRecords.Find(pav => pav.ProductAttributeId == productAttributeI)?.Value);
                }

                // Appends 1 when attribute 174 holds 有 and 0 otherwise, including when the record
                // is missing; a constant 1 follows.
                productNo += productAttributeRecords.Find(pav => pav.ProductAttributeId == 174)?.Value.Equals("有") == true ? "1" : "0";

                productNo += "1";
                product.ProductNo = productNo;
                await _productService.UpdateAsync(product);
            }
        }
        /// <summary>
        /// Walks up the BOM tree only when this product's weights changed: each parent in an
        /// auto-weight category is recalculated and then checked the same way against its own
        /// earlier weights.
        /// </summary>
        public async Task UpdateProductWeightAsync(Product product, decimal originalWeight, decimal originalNetWeight)
        {
            if (product.Weight != originalWeight || product.NetWeight != originalNetWeight)
            {
                var parentBoms = await _productBomService.GetParentProductListAsync(product.Id);
                // Parents in categories without automatic weight are skipped and the walk stops on
                // that branch.
                foreach (var parentBom in parentBoms)
                {
                    Product bomProduct = await _productService.GetEntityByIdAsync(parentBom.ParentProductId);
                    var productCategory = await _productCategoryService.GetEntityByIdAsync(bomProduct.ProductCategoryId);
                    if (productCategory.AutoCalculateWeightEnable)
                    {
                        decimal bomOriginalWeight = bomProduct.Weight;
                        decimal bomOriginalNetWeight = bomProduct.NetWeight;

                        // Weights are recalculated first, then the recursion compares against the
                        // values captured just before.
                        await AutoCalculateWeightAsync(bomProduct.Id);
                        await UpdateProductWeightAsync(bomProduct, bomOriginalWeight, bomOriginalNetWeight);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a derived number only for the upbattery category; any other system name gives an
        /// empty string. The battery type comes from the base product's field records for language
        /// 1 and selects one of two encodings.
        /// </summary>
        public async Task<string> GenerateNewProductNoAsync(string productCategorySystemName, Product baseProduct, ProductModel model)
        {
            if (!productCategorySystemName.Equals("upbattery"))
            {
                return "";
            }
            else
            {
                // 判断是否需要根据规则创建 再次验证
                var productNo = "";
                var productFieldRecordList = await _productFieldRecordService.GetListAsync(baseProduct.Id, 1);
                var bomList = model.Boms.ToList();
                var attributes = model.Attributes.ToList();
                // A missing type record gives null, which isn't in the list and so selects the
                // second encoding.
                var batteryProductType = productFieldRecordList.Find(record => record.Key.Equals("product_battery_type"))?.Value;
                // 免维护汽车电池 | 干荷汽车电池 | EFB汽车电池 | AGM启停电池
                var batteryTypeArray = new string[] { "免维护汽车电池", "干荷汽车电池", "EFB汽车电池", "AGM启停电池", "球车电池", "Unformed" };
                // Listed types get a pole code and one-character colour codes plus handle-font and
                // battery-eye flags; other types use two-character colour codes with no pole code
                // or eye flag.
                if (batteryTypeArray.Contains(batteryProductType))
                {
                    productNo = baseProduct.ProductNo + "-";
                    var poleStep = productFieldRecordList.Find(record => record.Key.Equals("product_positive_plate"))?.Value;
                    // "+" is removed from the plate value before it is searched for in the number.
                    poleStep = poleStep.Replace("+", "");

                    var poleDirection = attributes.Find(b => b.Key.Equals("product_pole_direction"))?.Value.ToString();

                    // Example: base "ABC-60" becomes "ABC-60-"; "60" is found at index 4 and pole
                    // code L gives "ABC-L-60-". Colours 白, 黑, 白, 黑 add "1212", font 有 adds 1, an
                    // eye without 有 adds 0 and silk 有 adds "-SW": "ABC-L-60-121210-SW". When the
                    // step isn't found the pole code is appended after the hyphen.
                    if (productNo.LastIndexOf(poleStep) > -1)
                    {
                        productNo = productNo.Insert(productNo.LastIndexOf(poleStep), GetPoleCode(poleDirection) + "-");
                    }
                    else
                    {
                        // 太阳能电池是没有编码的码地方
                        productNo += GetPoleCode(poleDirection) + "-";
                    }

                    // 干荷电池与免维护电池生成编码规则一致
                    var bottomShellColor = attributes.Find(b => b.Key.Equals("product_bottom_shell_color"))?.Value.ToString();
                    productNo += GetColorCode(bottomShellColor);

                    var largeCoverColor = attributes.Find(b => b.Key.Equals("product_large_cover_color"))?.Value.ToString();
                    productNo += GetColorCode(largeCoverColor);

                    var smallCoverColor = attributes.Find(b => b.Key.Equals("product_small_cover_color"))?.Value.ToString();
                    productNo += GetColorCode(smallCoverColor);

                    var liftHandleColor = attributes.Find(b => b.Key.Equals("product_lift_handle_color"))?.Value.ToString();
                    productNo += GetColorCode(liftHandleColor);

                    var liftHandleFont = attributes.Find(b => b.Key.Equals("product_lift_handle_font"))?.Value.ToString();
                    // Flags are 1 only for the exact text 有.
                    productNo += liftHandleFont.Equals("有") ? "1" : "0";

                    var batteryEye = attributes.Find(b => b.Key.Equals("product_battery_eye"))?.Value.ToString();
                    productNo += batteryEye.Equals("有") ? "1" : "0";

                    var silkScreen = attributes.Find(b => b.Key.Equals("product_silk_screen"))?.Value.ToString();
                    productNo += silkScreen.Equals("有") ? "-SW" : "";

                }
                else
                {
                    // 无极性干电池
                    productNo = baseProduct.ProductNo + "-";

                    var bottomShellColor = attributes.Find(b => b.Key.Equals("product_bottom_shell_color"))?.Value.ToString();
                    // GetColorCode2 returns two characters per colour and 00 when unmatched, so
                    // each colour adds two characters.
                    productNo += GetColorCode2(bottomShellColor);

                    var largeCoverColor = attributes.Find(b => b.Key.Equals("product_large_cover_color"))?.Value.ToString();
                    productNo += GetColorCode2(largeCoverColor);

                    var smallCoverColor = attributes.Find(b => b.Key.Equals("product_small_cover_color"))?.Value.ToString();
                    productNo += GetColorCode2(smallCoverColor);

                    var liftHandleColor = attributes.Find(b => b.Key.Equals("product_lift_handle_color"))?.Value.ToString();
                    productNo += GetColorCode2(liftHandleColor);

                    var liftHandleFont = attributes.Find(b => b.Key.Equals("product_lift_handle_font"))?.Value.ToString();
                    productNo += liftHandleFont.Equals("有") ? "1" : "0";

                    var silkScreen = attributes.Find(b => b.Key.Equals("product_silk_screen"))?.Value.ToString();
                    productNo += silkScreen.Equals("有") ? "-SW" : "";
                }
                return productNo;
            }
        }
        /// <summary>
        /// Marks every ancestor found through parent BOM lines for a field-record refresh, depth
        /// first; the recursion ends at products without parents, so it depends on the BOM graph
        /// having no cycles. A product reached by two paths is updated once per path.
        /// </summary>
        public async Task UpdateParentProductInfoAsync(int productId)
        {
            var parentBoms = await _productBomService.GetParentProductListAsync(productId);
            foreach (var parentBom in parentBoms)
            {
                Product product = await _productService.GetEntityByIdAsync(parentBom.ParentProductId);
                // Setting the flag and saving is the whole change; nothing else on the parent is
                // touched.
                product.UpdateFieldRecord = true;
                await _productService.UpdateAsync(product);
                await UpdateParentProductInfoAsync(product.Id);
            }
        }

        /// <summary>
        /// Maps a pole picture control name to a one-character code; null or any other value gives
        /// 0.
        /// </summary>
        private static string GetPoleCode(string value)
        {
            return value switch
            {
                "product_asso_picture_pole1" => "R",
                "product_asso_picture_pole2" => "L",
                "product_asso_picture_pole3" => "L",
                "product_asso_picture_pole4" => "R",
                "product_asso_picture_pole5" => "5",
                _ => "0",
            };
        }

        /// <summary>
        /// Maps colour names to one character; two pairs of names share P and R, and anything else,
        /// including null, gives 0.
        /// </summary>
        private static string GetColorCode(string value)
        {
            return value switch
            {
                "白" => "1",
                "黑" => "2",
                "1013黄" => "3",
                "3005红" => "4",
                "80392灰" => "5",
                "5002蓝" => "6",
                "2266绿" => "7",
                "棕红" => "8",
                "23137蓝" => "K",
                "20162蓝" => "L",
                "2758C蓝" => "M",
                "深灰" => "P",
                "28110深灰" => "P",
                "30060玫红" => "Q",
                "深绿" => "R",
                "22189深绿" => "R",
                "30058橙" => "S",
                _ => "0",
            };
        }

        /// <summary>
        /// Two-character colour codes for the second encoding; the 00 fallback keeps each colour at
        /// two characters.
        /// </summary>
        private static string GetColorCode2(string value)
        {
            return value switch
            {
                "白" => "1A",
                "黑" => "2A",
                "黄" => "3A",
                "4756红" => "4A",
                "5590橙" => "4B",
                "5737橙" => "4C",
                "5715橙" => "4D",
                "5170灰" => "5A",
                "5681灰" => "5B",
                "5678灰" => "5C",
                "5332灰" => "5D",
                "5599灰" => "5E",
                "5589兰" => "6A",
                "3063兰" => "6B",
                "110927蓝" => "6C",
                "5661绿" => "7A",
                "5805绿UPS" => "7B",
                "5735B绿" => "7D",
                _ => "00",
            };
        }

        /// <summary>
        /// Writes the three translatable fields for each language entry posted;
        /// PrepareProductModelAsync reads the same three fields back.
        /// </summary>
        protected virtual async Task UpdateLocalesAsync(Product product, ProductModel model)
        {
            foreach (var localized in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(product, x => x.ProductName, localized.ProductName, localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(product, x => x.ShortContent, localized.ShortContent, localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(product, x => x.Description, localized.Description, localized.LanguageId);
            }
        }

        /// <summary>
        /// One display row per category BOM slot; a slot without a line for this product looks up
        /// id 0, and the null product number goes through ToPlaceHolderString.
        /// </summary>
        private async Task<IList<PageDetailModel>> PrepareProductBomsAsync(Product product)
        {
            var productCategoryBoms = await _productCategoryBomService.GetListAsync(product.ProductCategoryId);
            var productBomList = await _productBomService.GetListAsync(product.Id);
            var productBoms = productBomList.ToList();
            List<PageDetailModel> productBomModelList = new();
            foreach (var productCategoryBom in productCategoryBoms)
            {
                var productBom = productBoms.Find(bom => bom.ProductCategoryBomId == productCategoryBom.Id);
                var childProduct = await _productService.GetEntityByIdAsync(productBom?.ProductId ?? 0);
                PageDetailModel model = new PageDetailModel();
                model.Name = await _localizationService.GetLocalizedAsync(productCategoryBom, x => x.Name, includeGlobalInfo: true);
                model.Value = (childProduct?.ProductNo).ToPlaceHolderString();
                model.TargetGid = childProduct?.Gid.ToString("N");
                model.FieldType = "text";
                productBomModelList.Add(model);
            }
            return productBomModelList;
        }
        /// <summary>
        /// Formats each category attribute's value by control type: checkbox, text and dropdown
        /// values via GetAttributeValueAsync, dates as yyyy/MM/dd, picture attributes blank, others
        /// raw; no record gives an empty value.
        /// </summary>
        private async Task<IList<PageDetailModel>> PrepareProductAttributesAsync(Product product)
        {
            var productCategoryAttributes = await _productCategoryAttributeService.GetListAsync(product.ProductCategoryId, null);
            var productAttributeRecordList = await _productAttributeRecordService.GetListAsync(product.Id);
            var productAttributeRecords = productAttributeRecordList.ToList();
            List<PageDetailModel> productAttributeModelList = new();
            foreach (var productCategoryAttribute in productCategoryAttributes)
            {
                var productAttributeRecord = productAttributeRecords.Find(par => par.ProductAttributeId == productCategoryAttribute.Id);
                var value = "";
                if (productAttributeRecord != null)
                {
                    switch (productCategoryAttribute.AttributeControlType)
                    {
                        case AttributeControlType.Checkboxes:
                            value = await GetAttributeValueAsync(productAttributeRecord);
                            break;
                        case AttributeControlType.TextBox:
                            value = await GetAttributeValueAsync(productAttributeRecord);
                            break;
                        case AttributeControlType.DropdownList:
                            value = await GetAttributeValueAsync(productAttributeRecord);
                            break;
                        case AttributeControlType.DateSelect:
                            // A value that DateTime.TryParse can't read gives an empty string.
                            value = DateTime.TryParse(productAttributeRecord.Value, out DateTime parsedDate) ? parsedDate.ToString("yyyy/MM/dd") : "";
                            break;
                        case AttributeControlType.AssociationPicture:
                            value = "";
                            break;
                        default:
                            value = productAttributeRecord?.Value;
                            break;
                    }
                }
                productAttributeModelList.Add(new PageDetailModel()
                {
                    Name = await _localizationService.GetLocalizedAsync(productCategoryAttribute, x => x.Name, includeGlobalInfo: true),
                    Value = value.ToPlaceHolderString(),
                    FieldType = productCategoryAttribute.AttributeControlType.ToString().ToLower()
                });
            }
            return productAttributeModelList;
        }
        /// <summary>
        /// Joins localized supplier names with ";  ": "A;  B;  " is trimmed to "A;  B;" and the
        /// final ';' removed, giving "A;  B". No suppliers gives an empty string.
        /// </summary>
        private async Task<string> PrepareProductSuppliersAsync(Product product)
        {
            var supplierNames = "";
            var supplierProductList = await _supplierProductService.GetListByProductIdAsync(product.Id);
            if (supplierProductList.Count == 0)
            {
                return supplierNames;
            }
            foreach (var supplierProduct in supplierProductList)
            {
                var temp = await _supplierService.GetEntityByIdAsync(supplierProduct.SupplierId);
                supplierNames += await _localizationService.GetLocalizedAsync(temp, x => x.SupplierName, includeGlobalInfo: true) + ";  ";
            }
            return supplierNames.Trim().TrimEnd(';');
        }
        /// <summary>
        /// A null record gives an empty string; a record with no option id, or whose option can't
        /// be found, returns its own text; otherwise the option's localized name.
        /// </summary>
        private async Task<string> GetAttributeValueAsync(ProductAttributeRecord record)
        {
            if (record == null) return "";
            if (record.ProductCategoryAttributeValueId == 0) return record.Value;
            var attributeValue = await _productCategoryAttributeValueService.GetEntityByIdAsync(
               record.ProductCategoryAttributeValueId);
            if (attributeValue == null) return record.Value;
            return await _localizationService.GetLocalizedAsync(attributeValue, x => x.Name, includeGlobalInfo: true);
        }
        #region obsolete
        /// <summary>
        /// 清除指定产品Id的BOM清除缓存(已废弃)
        /// </summary>
        /// <param name="productId">指定商品Id</param>
        private async Task RemoveSubProductBomsCacheAsync2(int productId)
        {
            // Clears this product's sub-BOM cache entry and then, recursively, those of all its
            // parents.
            var cacheKey = _staticCacheManager.PrepareKeyForDefaultCache(EllevikProductDefaults.ProductSubProductBomCacheKey, productId);
            // 清除当前产品缓存
            await _staticCacheManager.RemoveAsync(cacheKey);
            // 是否需要递归组成该商品的BOM的子分类清除缓存
            var parentProductList = await _productBomService.GetParentProductListAsync(productId);
            // A product with no parents ends the recursion.
            if (parentProductList.Count == 0) return;
            foreach (var parentProduct in parentProductList)
            {
                await RemoveSubProductBomsCacheAsync2(parentProduct.ParentProductId);
            }
        }
        #endregion

        /// <summary>
        /// 获得产品图片列表
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private async Task<IList<UploadPictureModel>> PrepareProductPicturesAsync(Product product)
        {
            // Existing pictures are sent with Status 2 and a preview URL requested with size 100;
            // PostProductModelAsync leaves Status 2 entries alone.
            var picturesMappings = await _pictureMappingService.GetListAsync(product);
            if (picturesMappings.Count == 0) return new List<UploadPictureModel>();
            return await picturesMappings.SelectAwait(async pm =>
            {
                // The Gid sent back is the picture's own, which a Status 3 entry uses to delete
                // it.
                var picture = await _pictureService.GetPictureByIdAsync(pm.PictureId);
                return new UploadPictureModel()
                {
                    Gid = picture.Gid.ToString("N"),
                    PreviewUrl = await _pictureService.GetPictureUrlAsync(pm.PictureId, 100),
                    Status = 2,
                };
            }).ToListAsync();
        }

        #endregion
        #endregion
    }
}
