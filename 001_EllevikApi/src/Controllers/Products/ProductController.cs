/*
 * Serves products under api/products/[controller]: editing forms, create, update and delete by
 * Gid, and list, detail and Excel export endpoints that filter by a category SystemName passed as
 * slug. Create and update take form data and hand the model to the factory's PostProductModelAsync
 * with SubmitMethod.Create or SubmitMethod.Edit, then answer with the resulting Gid. A slug lookup
 * falls back to category Id 0 when nothing matches, and that 0 is what the service and factory
 * receive. Create may replace the client's product number with one generated from the chosen
 * category before the duplicate check runs.
 */
using Autofac;
using Ellevik.Api.Factories;
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Infrastructure;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Configuration;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;

namespace Ellevik.Api.Controllers.Products
{
    /// <summary>
    /// 商品
    /// </summary>
    [Route("api/products/[controller]")]
    public class ProductController : BaseAuthorizeController
    {
        #region Fields

        private readonly IProductService _productService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly IProductModelFactory _productModelFactory;

        #endregion Fields

        #region Ctor
        /// <summary>
        /// 商品Controller构造方法
        /// </summary>
        /// <param name="productService"></param>
        /// <param name="productCategoryService"></param>
        /// <param name="localizedEntityService"></param>
        /// <param name="productModelFactory"></param>
        public ProductController(IProductService productService, IProductCategoryService productCategoryService,
            ILocalizedEntityService localizedEntityService, IProductModelFactory productModelFactory)
        {
            _productService = productService;
            _productCategoryService = productCategoryService;
            _localizedEntityService = localizedEntityService;
            _productModelFactory = productModelFactory;
        }
        #endregion Ctor

        #region Utilities

        /// <summary>
        /// Saves ProductName and Description for each entry in model.Locales under that entry's
        /// LanguageId.
        /// </summary>
        protected virtual async Task UpdateLocalesAsync(Core.Domain.Products.Product product, Ellevik.Api.Models.Products.ProductModel model)
        {
            foreach (var localized in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(product,
                    x => x.ProductName,
                    localized.ProductName,
                    localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(product,
                    x => x.Description,
                    localized.Description,
                    localized.LanguageId);
            }
        }

        #endregion Utilities

        #region Get Post Put Delete

        /// <summary>
        /// get
        /// </summary>
        /// <param name="gid"></param>
        /// <param name="s">是否取消自动生成商品编码，s=no时不自动生成商品编码</param>
        /// <returns></returns>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid, string s = "")
        {
            // An unknown Gid is allowed only as "create" in any case. The s value and a product
            // that may be null both go to the factory.
            var product = await _productService.GetProductByGuidAsync(gid.ToGuid());
            if (product == null && !gid.ToLower().Equals("create"))
                return await ErrorAsync(ResponseCode.InternalServerError, "products.product.Name");

            var model = new Ellevik.Api.Models.Products.ProductModel();
            model = await _productModelFactory.PrepareProductModelAsync(model, s, product);

            return Json(model);
        }

        /// <summary>
        /// add
        /// </summary>
        /// <param name="model"></param>
        [HttpPost]
        public async Task<IActionResult> Post([FromForm] Ellevik.Api.Models.Products.ProductModel model)
        {
            //商品分类信息
            var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(model.ProductCategoryGid.ToGuid());
            //自动生成商品编码
            if (productCategory != null && productCategory.AutoProductNoEnabled)
            {
                // When the category enables automatic numbering, the prefix is its ProductNoPre,
                // or P followed by the category Id when ProductNoPre is empty, plus a hyphen. For
                // example, category 12 with no prefix passes "P12-" to GenerateNewProductNoAsync.
                // The generated number replaces any number the client sent.
                int productCategoryIndex = productCategory.Id;
                var productNoPre = string.IsNullOrEmpty(productCategory.ProductNoPre) ? $"P{productCategoryIndex}" : productCategory.ProductNoPre;
                model.ProductNo = await _productService.GenerateNewProductNoAsync(productNoPre + "-");
            }

            // The duplicate check runs on the final number, whether generated or sent by the
            // client; a match stops the create before the factory stores anything.
            var checkProduct = await _productService.GetProductByProductNoAsync(model.ProductNo, 0);
            if (checkProduct != null)
                return await ErrorAsync(ResponseCode.InternalServerError, "商品信息已存在");

            // The factory performs the save and returns the model, whose Gid is sent back to the
            // client.
            model = await _productModelFactory.PostProductModelAsync(model, SubmitMethod.Create);

            return Success(new
            {
                gid = model.Gid
            });
        }

        /// <summary>
        /// put
        /// </summary>
        /// <param name="gid"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromForm] Ellevik.Api.Models.Products.ProductModel model)
        {
            // ProductName is required only when the category parameters posted with the model have
            // ProductNameEnable set.
            if (model.CategoryParas.ProductNameEnable && string.IsNullOrWhiteSpace(model.ProductName))
            {
                return await ErrorAsync(ResponseCode.InternalServerError, "products.product.fields.ProductName");
            }
            //try getting a product with the specified id
            var product = await _productService.GetProductByGuidAsync(gid.ToGuid());
            if (product == null)
                return await ErrorAsync(ResponseCode.InternalServerError, "products.Product.Name");
            // The loaded product confirms it exists and supplies the Gid the edit targets. The
            // factory receives just the model and the Edit mode.
            model.Gid = product.Gid.ToString("N");
            model = await _productModelFactory.PostProductModelAsync(model, SubmitMethod.Edit);

            return Success(new
            {
                gid = model.Gid
            });

        }

        /// <summary>
        /// delete
        /// </summary>
        /// <param name="gid"></param>
        /// <returns></returns>
        [HttpDelete("{gid}")]
        public async Task<IActionResult> Delete(string gid)
        {
            //try to get a product with the specified id
            var product = await _productService.GetProductByGuidAsync(gid.ToGuid());
            if (product == null)
                return await ErrorAsync(ResponseCode.InternalServerError, "products.Product.Name");

            await _productService.DeleteAsync(product);

            return Success();
        }

        #endregion Get Post Put Delete

        #region Product list / product details

        /// <summary>
        /// get
        /// </summary>
        /// <param name="slug">分类SystemName</param>
        /// <returns></returns>
        [HttpGet("listpre/{slug}")]
        public async Task<IActionResult> GetListPre(string slug = "")
        {
            //try to get a product category with the specified slug
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(slug);

            var model = new ProductListPreModel();
            // A slug that matches no category, including the empty default, gives the factory
            // category Id 0.
            model = await _productModelFactory.PrepareProductListPreModelAsync(new ProductListPreModel(), (productCategory?.Id ?? 0), false);
            return Json(model);
        }

        /// <summary>
        /// 商品列表
        /// </summary>
        /// <param name="slug">分类SystemName</param>
        /// <param name="brandId">品牌Id</param>
        /// <param name="searchText">搜索匹配条件</param>
        /// <param name="page">当前页码</param>
        /// <param name="pageSize">每页显示商品数量，=0代表不分页</param>
        /// <returns></returns>
        [HttpGet("list/{slug}")]
        public async Task<IActionResult> GetList(string slug = "", int? brandId = null, string searchText = "", int page = 1, int pageSize = 0)
        {
            //try to get a product category with the specified slug
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(slug);

            // Page and PageSize are set first because the service call reads PageIndex and
            // PageSize from the model, not from the raw arguments.
            var model = new ProductPagedListModel() { Page = page, PageSize = pageSize };
            // The same category Id, or 0 when the slug is unknown, goes to both the query and the
            // factory.
            var products = await _productService.GetPagedListAsync((productCategory?.Id ?? 0), brandId, searchText, false, model.PageIndex, model.PageSize);
            model = await _productModelFactory.PrepareProductPagedListModelAsync(model, (productCategory?.Id ?? 0), products);

            return Json(model);
        }

        /// <summary>
        /// 商品详情
        /// </summary>
        /// <param name="gid">商品Gid</param>
        /// <returns></returns>
        [HttpGet("detail/{gid}")]
        public async Task<IActionResult> GetDetail(string gid)
        {
            var product = await _productService.GetProductByGuidAsync(gid.ToGuid());
            if (product == null)
                return await ErrorAsync(ResponseCode.InternalServerError, "products.Product.Name");

            var productCategoryModel = new ProductDetailModel();
            // The factory builds the detail model from the loaded product, and its result is what
            // is returned.
            productCategoryModel = await _productModelFactory.PrepareProductDetailModelAsync(new ProductDetailModel(), product);

            return Json(productCategoryModel);
        }

        /// <summary>
        /// Export Products to excel
        /// </summary>
        /// <param name="slug">分类SystemName</param>
        /// <param name="brandId">品牌Id</param>
        /// <param name="searchText">搜索匹配条件</param>
        /// <returns></returns>
        [HttpGet("export/{slug}")]
        public async Task<IActionResult> Export(string slug = "", int? brandId = null, string searchText = "")
        {
            //try to get a product category with the specified slug
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(slug);

            // Export reads page 0 with a page size of 5000, so at most 5000 products matching the
            // slug, brand and search text are written.
            var products = await _productService.GetPagedListAsync((productCategory?.Id ?? 0), brandId, searchText, false, 0, 5000);
            // The factory returns the workbook bytes and the file name, and the response sends
            // them with the OpenXML spreadsheet content type.
            var (fileContents, specialFileToSaveName) = await _productModelFactory.ExportToExcelAsync((productCategory?.Id ?? 0), products);

            return File(fileContents, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", specialFileToSaveName);
        }

        #endregion Product list / product details
    }
}
