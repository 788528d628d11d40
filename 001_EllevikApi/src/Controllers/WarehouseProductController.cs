/*
 * Reads and adds warehouse stock rows for products and lists them by product category. Get returns
 * the id and quantity of each stock row of one product. Post stores a new row in warehouse 1 and
 * then calls CalculateProductQuantityAsync for its product. GetListPre and GetList resolve a
 * category by system name and pass its id to the model factory, which builds the header model and
 * the paged list model.
 */
using AutoMapper;
using Ellevik.Api.Factories.Warehouses;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Warehouses;
using Ellevik.Core.Domain.Warehouses;
using Ellevik.Services.Products;
using Ellevik.Services.Warehouses;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers
{
    /// <summary>
    /// 库存商品 api
    /// </summary>
    [Route("api/warehouses/warehouseproduct")]
    public class WarehouseProductController : BaseAuthorizeController
    {
        #region Fields

        private readonly IProductService _productService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IWarehouseProductService _warehouseProductService;
        private readonly IWarehouseProductModelFactory _warehouseProductModelFactory;

        #endregion

        #region Ctor

        public WarehouseProductController(IProductService productService,
            IProductCategoryService productCategoryService,
            IWarehouseProductService warehouseProductService,
            IWarehouseProductModelFactory warehouseProductModelFactory)
        {
            _productService = productService;
            _productCategoryService = productCategoryService;
            _warehouseProductService = warehouseProductService;
            _warehouseProductModelFactory = warehouseProductModelFactory;
        }

        #endregion
        /// <summary>
        /// 获取库存商品记录
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        [HttpGet("Get")]
        public async Task<IActionResult> Get(int productId)
        {
            var product = await _productService.GetEntityByIdAsync(productId);
            // An unknown product id gives NotFound; a known product with no stock rows gives an
            // empty list.
            if (product == null)
            {
                return Error(ResponseCode.NotFound, "商品信息不存在！");
            }
            // The rows come as one page of int.MaxValue, and only Id and Quantity of each row are
            // sent.
            var warehouseProducts =
                (await _warehouseProductService.GetPagedListAsync(productId, 0, int.MaxValue, true)).Select(m =>
                    new { m.Id, m.Quantity });
            return Json(warehouseProducts);
        }

        /// <summary>
        /// 添加库存商品记录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("Post")]
        public async Task<IActionResult> Post(WarehouseProductModel model)
        {
            // The mapped entity keeps the product and quantity sent in the model; only the
            // warehouse is fixed.
            var warehouseProduct = model.ToEntity<WarehouseProduct>();
            // 默认仓库（与生产出入库一致）
            warehouseProduct.WarehouseId = 1;
            await _warehouseProductService.InsertAsync(warehouseProduct);
            // Runs after the insert so the new row is there when the product's quantity is
            // calculated; the product id is then returned.
            await _warehouseProductService.CalculateProductQuantityAsync(warehouseProduct.ProductId);
            return Json(warehouseProduct.ProductId);
        }

        [HttpGet("Put")]
        public void Put(int id, [FromBody] string value)
        {
        }

        [HttpGet("Delete")]
        public void Delete(int id)
        {
        }

        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre(string s)
        {
            // 获取分类信息
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
            // The error passes a resource-style key, not a message text, to ErrorAsync.
            if (productCategory == null)
                return await
                     ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");

            var model =
                await
                    _warehouseProductModelFactory.PrepareWarehouseProductListPreModelAsync(productCategory.Id,
                        new WarehouseProductListPreModel());

            return Json(model);
        }

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string s, int? brandId = null,
            string searchText = "", string basicProductNo = "", int page = 1, int pageSize = 0)
        {
            // 获取分类信息
            var productCategory =
                await _productCategoryService.GetProductCategoryBySystemNameAsync(s);
            if (productCategory == null)
                return await
                     ErrorAsync(ResponseCode.NotFound, "products.productCategory.name");
            // ajax请求没有url路由数据，model接收不到
            var searchModel = new WarehouseProductPagedListModel
            {
                Page = page,
                PageSize = pageSize
            };
            // Rows are fetched with product id 0 and the page index and size from the search
            // model. The category id is not part of this query; it goes to the factory along with
            // the rows.
            var model = await _warehouseProductService.GetPagedListAsync(0, searchModel.PageIndex,
                    searchModel.PageSize, true);

            var results = await _warehouseProductModelFactory.PrepareWarehouseProductPagedListModelAsync(searchModel,
                productCategory.Id, model);

            return Json(results);
        }
    }
}
