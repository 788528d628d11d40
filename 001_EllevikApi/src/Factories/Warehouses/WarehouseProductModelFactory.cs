/*
 * Builds the column headers and the row data for a warehouse product table whose optional columns
 * follow the settings of a product category. The header method emits column descriptors keyed by
 * field name. The row method builds each row as a dictionary that uses the same keys plus "gid",
 * so headers and cells line up. Both methods read the same category parameter model and test the
 * same two flags, ProductNameEnable and BrandEnable. A change to one column must therefore be made
 * in both methods.
 */
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Models.Warehouses;
using Ellevik.Core;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Services.Brands;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Warehouses
{
    public class WarehouseProductModelFactory : IWarehouseProductModelFactory
    {
        private readonly IWorkContext _workContext;
        private readonly IBrandService _brandService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IProductService _productService;
        private readonly IProductCategoryBomService _productCategoryBomService;
        private readonly IProductCategoryAttributeService _productCategoryAttributeService;
        private readonly IProductFieldRecordService _productFieldRecordService;
        private readonly ILocalizationService _localizationService;
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;

        public WarehouseProductModelFactory(IWorkContext workContext,
            IBrandService brandService,
            IProductCategoryService productCategoryService,
            IProductService productService,
            IProductCategoryBomService productCategoryBomService,
            IProductCategoryAttributeService productCategoryAttributeService,
            IProductFieldRecordService productFieldRecordService,
            ILocalizationService localizationService,
            IProductCategoryModelFactory productCategoryModelFactory)
        {
            _workContext = workContext;
            _brandService = brandService;
            _productCategoryService = productCategoryService;
            _productService = productService;
            _productCategoryBomService = productCategoryBomService;
            _productCategoryAttributeService = productCategoryAttributeService;
            _productFieldRecordService = productFieldRecordService;
            _localizationService = localizationService;
            _productCategoryModelFactory = productCategoryModelFactory;
        }

        //表头
        public virtual async Task<WarehouseProductListPreModel> PrepareWarehouseProductListPreModelAsync(int productCategoryId, WarehouseProductListPreModel preModel)
        {
            // The category parameter model holds the flags that decide whether the productName and
            // brandName columns appear.
            var categoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategoryId);
            await _productCategoryBomService.GetListAsync(productCategoryId);
            await _productCategoryAttributeService.GetPagedListAsync(productCategoryId, true, 0, int.MaxValue, false);

            // productNo is always the first column. The header text comes from a localization
            // resource key.
            var tableOptions = new List<TableOptionsModel>
            {
                new TableOptionsModel
                {
                    Field = "productNo",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.productNo"),
                    FieldType = "text"
                }
            };

            // Column order is fixed: productNo, then productName if enabled, productCategoryName,
            // then brandName if enabled. For example, ProductNameEnable false with BrandEnable
            // true gives three columns: productNo, productCategoryName and brandName.
            if (categoryPara.ProductNameEnable)
            {
                tableOptions.Add(new TableOptionsModel
                {
                    Field = "productName",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.productName"),
                    FieldType = "text"
                });
            }

            tableOptions.Add(new TableOptionsModel
            {
                Field = "productCategoryName",
                Header = await _localizationService.GetResourceAsync("products.product.fields.productCategoryName"),
                FieldType = "text"
            });

            if (categoryPara.BrandEnable)
            {
                tableOptions.Add(new TableOptionsModel
                {
                    Field = "brandName",
                    Header = await _localizationService.GetResourceAsync("products.product.fields.brandName"),
                    FieldType = "text"
                });
            }

            // The headers are set on the passed preModel, and that same instance is returned.
            preModel.HeaderData = tableOptions;
            return preModel;
        }

        //列表数据
        public virtual async Task<WarehouseProductPagedListModel> PrepareWarehouseProductPagedListModelAsync(WarehouseProductPagedListModel model, int productCategoryId, IPagedList<WarehouseProduct> warehouseProductPagedList)
        {
            // The working language is read once per page. Its Id goes to the field record lookup
            // for every row.
            var language = await _workContext.GetWorkingLanguageAsync();
            var categoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategoryId);
            await _productCategoryBomService.GetListAsync(productCategoryId);
            await _productCategoryAttributeService.GetPagedListAsync(productCategoryId, true, 0, int.MaxValue, false);

            // Builds one dictionary per warehouse product, in page order. Each dictionary's keys
            // match the Field values of the header method.
            model.DataSource = await warehouseProductPagedList.SelectAwait(async warehouseProduct =>
            {
                // The product is loaded separately for each row by its ProductId.
                var product = await _productService.GetEntityByIdAsync(warehouseProduct.ProductId);
                await _productFieldRecordService.GetListAsync(product.Id, language.Id);

                // "gid" is the product Guid in the "N" format: 32 hex digits without hyphens. The
                // category name is loaded by the product's category id and localized.
                var dic = new Dictionary<string, object>
                {
                    { "gid", product.Gid.ToString("N") },
                    { "productNo", product.ProductNo },
                    { "productCategoryName", await _localizationService.GetLocalizedAsync(await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId), x => x.Name) }
                };

                // Each cell is added under the same flag that adds its column in the header
                // method, so an enabled column always has a value.
                if (categoryPara.ProductNameEnable)
                    dic.Add("productName", await _localizationService.GetLocalizedAsync(product, x => x.ProductName));

                if (categoryPara.BrandEnable)
                {
                    var brand = await _brandService.GetEntityByIdAsync(product.BrandId);
                    // A missing brand yields an empty string, so the brandName key is still
                    // present in the row.
                    dic.Add("brandName", brand == null ? "" : await _localizationService.GetLocalizedAsync(brand, x => x.BrandName));
                }

                return dic;
            }).ToListAsync();

            // Paging information from the source list is copied onto the model after DataSource is
            // filled, and the same model is returned.
            model.LoadPagedList(warehouseProductPagedList);
            return model;
        }
    }
}
