/*
 * Endpoints manage the product lines of a production order, where each line links an order to a
 * product with a planned quantity. Get, Post and Delete work on one existing line. GetList pages
 * through the product catalogue so products can be picked, and PostList adds the picked products
 * as new lines. Every endpoint except Delete first resolves the production order from its guid and
 * returns NotFound when it is missing. Post and Delete refuse to touch a line whose order is
 * completed, and all errors, including validation ones, are sent with the NotFound code.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models;
using Ellevik.Api.Models.PM;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.PM;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Products;
using Ellevik.Services.PM;
using Microsoft.AspNetCore.Mvc;
using Ellevik.Services.Media;

namespace Ellevik.Api.Controllers
{
    /// <summary>
    /// 生产单-商品
    /// </summary>
    [Route("api/pm/[controller]")]
    [ApiController]
    public class ProductionProductController : BaseAuthorizeController
    {
        /// <summary>
        /// Services are set once by the constructor and only read afterwards.
        /// </summary>
        private readonly IProductCategoryService _productCategoryService;
        private readonly IProductionService _productionService;
        private readonly IProductionProductService _productionProductService;
        private readonly IProductService _productService;
        private readonly IPictureMappingService _pictureMappingService;

        public ProductionProductController(IProductCategoryService productCategoryService,
            IProductionService productionService,
            IProductionProductService productionProductService,
            IProductService productService,
            IPictureMappingService pictureMappingService)
        {
            _productCategoryService = productCategoryService;
            _productionService = productionService;
            _productionProductService = productionProductService;
            _productService = productService;
            _pictureMappingService = pictureMappingService;
        }

        /// <summary>
        /// Returns a planned line only when it belongs to the production order named by the guid. A
        /// missing order or a missing line both give NotFound.
        /// </summary>
        [HttpGet("Get")]
        public async Task<IActionResult> Get(string productionGuid, int productionProductId)
        {
            // The order is found by its public guid rather than its numeric id, and its Id is then
            // used to check that the requested line belongs to it.
            var production = await _productionService.GetProductionByGuidAsync(productionGuid.ToGuid());
            if (production == null)
            {
                return Error(ResponseCode.NotFound, "生产单不存在");
            }

            var productionProduct = await _productionProductService.GetEntityByIdAsync(productionProductId);
            if (productionProduct == null || productionProduct.ProductionId != production.Id)
            {
                return Error(ResponseCode.NotFound, "生产单商品信息不存在");
            }

            // Gid is written in "N" format, which is 32 hex digits with no hyphens, and Quantity
            // carries the line's PlanQuantity.
            var productionProductModel = new ProductionProductModel
            {
                Id = productionProduct.Id,
                Gid = production.Gid.ToString("N"),
                Quantity = productionProduct.PlanQuantity
            };

            return Json(productionProductModel);
        }

        [HttpPost("Post")]
        public async Task<IActionResult> Post(ProductionProductModel model)
        {
            var production = await _productionService.GetProductionByGuidAsync(model.Gid.ToGuid());
            if (production == null)
            {
                return Error(ResponseCode.NotFound, "生产单不存在");
            }
            // The completed check runs before the line is loaded, so a completed order gives the
            // completed message even when model.Id names no line.
            if (production.ProductionStatus == ProductionStatus.Completed)
            {
                return Error(ResponseCode.NotFound, "生产单已完成，不能修改数量");
            }

            var productionProduct = await _productionProductService.GetEntityByIdAsync(model.Id);
            // Without the ownership check, a caller could pass this order's guid with another
            // order's line id and change that other line.
            if (productionProduct == null || productionProduct.ProductionId != production.Id)
            {
                return Error(ResponseCode.NotFound, "生产单商品信息不存在");
            }
            // Only PlanQuantity is copied from the model; Id and Gid serve only to find and check
            // the line.
            productionProduct.PlanQuantity = model.Quantity;
            await _productionProductService.UpdateAsync(productionProduct);

            return Success();
        }

        [HttpGet("GetList")]
        public async Task<IActionResult> GetListAsync(string productionGuid, int productCategoryId = 0, string searchText = "", int page = 1, int pageSize = 0)
        {
            var production = await _productionService.GetProductionByGuidAsync(productionGuid.ToGuid());
            if (production == null)
            {
                return Error(ResponseCode.NotFound, "生产单不存在");
            }

            // PageIndex and PageSize are read back from this model, so the service gets the values
            // this model derives from page and pageSize.
            var productList = new ProductionProductPagedListModel { Page = page, PageSize = pageSize };
            // productCategoryId and searchText are passed through unchanged, and results come
            // newest first.
            var products = await _productService.GetPagedListAsync(
                productCategoryId: productCategoryId,
                searchText: searchText,
                sortType: SortType.CreatedOnDesc,
                pageIndex: productList.PageIndex,
                pageSize: productList.PageSize);

            // Each product needs two awaited lookups, its default picture url and its category,
            // and the sku shown on the row comes from that category.
            productList.DataSource = await products.SelectAwait(async p =>
            {
                var productGid = p.Gid.ToString("N");
                var productNo = p.ProductNo;
                var imgUrl = await _pictureMappingService.GetDefaultPictureUrlAsync(p);
                var productCategory = await _productCategoryService.GetEntityByIdAsync(p.ProductCategoryId);
                return new
                {
                    productGid,
                    productNo,
                    imgUrl,
                    sku = productCategory.Sku
                };
            }).ToListAsync();

            // Paging totals are loaded from the product page after the rows have been projected.
            productList.LoadPagedList(products);

            return Json(productList);
        }

        [HttpPost("PostList")]
        public async Task<IActionResult> PostList(ProductionProductPostModel model)
        {
            var production = await _productionService.GetProductionByGuidAsync(model.Gid.ToGuid());
            if (production == null)
            {
                return Error(ResponseCode.NotFound, "生产单不存在");
            }

            // An empty selection is rejected before any product is looked up.
            if (model.ProductionDic.Count == 0)
            {
                return Error(ResponseCode.NotFound, "请勾选商品信息");
            }
            // All quantities are checked before any insert, so with {a: 5, b: 0} the whole request
            // is refused and nothing is stored.
            foreach (KeyValuePair<string, decimal> pair in model.ProductionDic)
            {
                if (pair.Value <= 0)
                {
                    return Error(ResponseCode.NotFound, "数量必须大于零");
                }
            }

            foreach (KeyValuePair<string, decimal> pair in model.ProductionDic)
            {
                // Guids that match no product are skipped without error. A product that is already
                // on the order gets a second line, because existing lines are not checked.
                var product = await _productService.GetProductByGuidAsync(pair.Key.ToGuid());
                if (product != null)
                {
                    var productProduct = new ProductionProduct
                    {
                        ProductionId = production.Id,
                        ProductId = product.Id,
                        PlanQuantity = pair.Value
                    };
                    await _productionProductService.InsertAsync(productProduct);
                }
            }

            return Success();
        }

        [HttpGet("Delete")]
        public async Task<IActionResult> Delete(int productionProductId)
        {
            // The line is found by its own id alone; its production order, like Post's, must not
            // be completed.
            var productionProduct = await _productionProductService.GetEntityByIdAsync(productionProductId);
            if (productionProduct == null)
            {
                return Error(ResponseCode.NotFound, "生产单商品信息不存在");
            }
            // If the line's order can no longer be found, the null-conditional comparison is false
            // and the delete goes ahead.
            if ((await _productionService.GetEntityByIdAsync(productionProduct.ProductionId))?.ProductionStatus == ProductionStatus.Completed)
            {
                return Error(ResponseCode.NotFound, "生产单已完成，不能修改数量");
            }
            await _productionProductService.DeleteAsync(productionProduct);

            return Success();
        }
    }
}
