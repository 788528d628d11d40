/*
 * Serves create, read, update, delete, list and reorder requests for the BOM attribute rows that
 * belong to a product category, under the route api/products/productcategory/bom. Each action
 * resolves its category through the category service, by Gid or by SystemName, and reads or writes
 * rows through the BOM service. Models are built by the BOM model factory. Names in each language
 * are written through the localized entity service after a row has been saved. A new row is placed
 * after the last existing row of its category, and the drag action rewrites the DisplayOrder of
 * every posted row in posted order.
 */
using Autofac;
using FluentValidation;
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
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Controllers;

namespace Ellevik.Api.Controllers.Products
{
    /// <summary>
    /// 商品分类BOM表
    /// </summary>
    [Route("api/products/productcategory/bom")]
    public class ProductCategoryBomController : BaseSystemConfigController
    {
        #region Fields

        private readonly IProductCategoryBomService _productCategoryBomService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly IProductCategoryBomModelFactory _productCategoryBomModelFactory;

        #endregion Fields

        #region Ctor
        /// <summary>
        /// 商品分类bom Controller
        /// </summary>
        /// <param name="productCategoryBomService"></param>
        /// <param name="productCategoryService"></param>
        /// <param name="localizedEntityService"></param>
        /// <param name="productCategoryBomModelFactory"></param>
        public ProductCategoryBomController(IProductCategoryBomService productCategoryBomService, IProductCategoryService productCategoryService,
            ILocalizedEntityService localizedEntityService, IProductCategoryBomModelFactory productCategoryBomModelFactory)
        {
            _productCategoryBomService = productCategoryBomService;
            _productCategoryService = productCategoryService;
            _localizedEntityService = localizedEntityService;
            _productCategoryBomModelFactory = productCategoryBomModelFactory;
        }
        #endregion Ctor

        #region Utilities

        /// <summary>
        /// Writes one localized Name for each entry in model.Locales, keyed by that entry's
        /// LanguageId; an empty Locales list writes nothing. Callers run it only after the row has
        /// been inserted or updated.
        /// </summary>
        protected virtual async Task UpdateLocalesAsync(ProductCategoryBom productCategoryBom, ProductCategoryBomModel model)
        {
            foreach (var localized in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(productCategoryBom,
                    x => x.Name,
                    localized.Name,
                    localized.LanguageId);
            }
        }

        #endregion Utilities

        #region HttpGet

        /// <summary>
        /// 编辑属性信息准备
        /// </summary>
        /// <param name="idString"></param>
        /// <param name="parentProductCategoryGid">父商品分类Gid</param>
        /// <returns></returns>
        [HttpGet("{idString}")]
        public async Task<IActionResult> Get(string idString, string parentProductCategoryGid)
        {
            // TryParse leaves id at 0 for text that is not a whole number, so "create" and any
            // unparsable value both arrive as 0, and the lookup below still runs with that id.
            int id = 0;
            int.TryParse(idString, out id);
            var productCategoryBom = await _productCategoryBomService.GetEntityByIdAsync(id);
            // An id of 0 is accepted only when the path segment is "create" in any letter case,
            // which asks for an empty form for a new row.
            if (id == 0 && !idString.ToLower().Equals("create"))
                return await ErrorAsync(ResponseCode.InternalServerError, "products.productCategoryBom.Name");

            // A positive id must match a stored row.
            if (id > 0 && productCategoryBom == null)
                return await ErrorAsync(ResponseCode.InternalServerError, "products.productCategoryBom.Name");

            var parentProductCategory = await _productCategoryService.GetProductCategoryByGidAsync(parentProductCategoryGid.ToGuid());
            // The parent category is required only when no row was found, which is the create
            // path; an existing row is returned even when the parent Gid matches nothing.
            if (productCategoryBom == null && parentProductCategory == null)
                return await ErrorAsync(ResponseCode.InternalServerError, "products.productCategory.Name");

            var model = new ProductCategoryBomModel();
            // The factory fills the model from the row, or prepares a new entry when the row is
            // null, and receives the parent Gid exactly as it was passed.
            model = await _productCategoryBomModelFactory.PrepareProductCategoryBomModelAsync(parentProductCategoryGid, model, productCategoryBom);

            return Json(model);
        }
        #endregion HttpGet

        #region HttpPost

        /// <summary>
        /// 编辑属性信息
        /// </summary>
        /// <param name="model"></param>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] ProductCategoryBomModel model)
        {
            // The row's own category is found by SystemName and its parent category below is found
            // by Gid; both must exist before anything is stored.
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(model.ProductCategorySystemName);
            if (productCategory == null)
                return await ErrorAsync(ResponseCode.InternalServerError, "products.productCategory.Name");
            if (string.IsNullOrWhiteSpace(model.Name))
            {
                return Error(ResponseCode.InternalServerError, "属性名称不能为空");
            }

            var parentProductCategory = await _productCategoryService.GetProductCategoryByGidAsync(model.ParentProductCategoryGid.ToGuid());
            if (parentProductCategory == null)
                return await ErrorAsync(ResponseCode.InternalServerError, "products.productCategory.Name");

            var existProductCategoryBoms = (await _productCategoryBomService.GetListAsync(productCategory.Id)).ToList();
            // Names are compared with string.Equals, which is ordinal and case-sensitive, and only
            // among rows of this category, so "Size" and "size" count as different names.
            if (existProductCategoryBoms.Find(ca => ca.Name.Equals(model.Name)) != null)
            {
                return Error(ResponseCode.InternalServerError, "属性名称已存在");
            }

            var productCategoryBom = model.ToEntity<ProductCategoryBom>();
            productCategoryBom.ParentProductCategoryId = parentProductCategory.Id;
            productCategoryBom.ProductCategoryId = productCategory.Id;
            // The new row goes one past the last row in the order GetListAsync returns them, not
            // past the largest value: for stored orders 1, 2, 5 the new row gets 6, and in an
            // empty category it gets 1.
            productCategoryBom.DisplayOrder = existProductCategoryBoms.Count == 0 ? 1 : existProductCategoryBoms.LastOrDefault().DisplayOrder + 1;

            await _productCategoryBomService.InsertAsync(productCategoryBom);

            //locales
            await UpdateLocalesAsync(productCategoryBom, model);

            return Success();
        }

        /// <summary>
        /// put
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] ProductCategoryBomModel model)
        {
            // The name is checked before any lookup, so a blank name is refused even for an id
            // that does not exist.
            if (string.IsNullOrWhiteSpace(model.Name))
            {
                return Error(ResponseCode.InternalServerError, "属性名称不能为空");
            }
            var productCategoryBom = await _productCategoryBomService.GetEntityByIdAsync(id);
            if (productCategoryBom == null)
                return Error(ResponseCode.InternalServerError, "属性信息不存在或已删除");
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(model.ProductCategorySystemName);
            if (productCategory == null)
                return await ErrorAsync(ResponseCode.InternalServerError, "products.productCategory.Name");
            // The duplicate search covers the rows of the category the row already belongs to,
            // before the model's category is applied below.
            var existProductCategoryBoms = (await _productCategoryBomService.GetListAsync(productCategoryBom.ProductCategoryId)).ToList();
            var productCategoryBomIsExists = existProductCategoryBoms.Find(ca => ca.Name.Equals(model.Name));
            // A match is a conflict only when it is a different row, so keeping a row's current
            // name passes.
            if (productCategoryBomIsExists != null && productCategoryBomIsExists.Id != productCategoryBom.Id)
            {
                return Error(ResponseCode.InternalServerError, "属性名称已存在");
            }
            // The model's values are mapped onto the loaded entity, and ProductCategoryId is then
            // set from the SystemName lookup; this action does not reassign
            // ParentProductCategoryId.
            productCategoryBom = model.ToEntity(productCategoryBom);
            productCategoryBom.ProductCategoryId = productCategory.Id;
            await _productCategoryBomService.UpdateAsync(productCategoryBom);

            //locales
            await UpdateLocalesAsync(productCategoryBom, model);

            return Success();
        }

        /// <summary>
        /// delete
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var productCategoryBom = await _productCategoryBomService.GetEntityByIdAsync(id);
            if (productCategoryBom == null)
                return Error(ResponseCode.InternalServerError, "属性信息不存在或已删除");

            await _productCategoryBomService.DeleteAsync(productCategoryBom);

            return Success();
        }

        #endregion HttpPost

        #region 列表查询

        /// <summary>
        /// 属性列表查询
        /// </summary>
        /// <param name="productCategoryGid">商品分类Gid</param>
        /// <param name="searchText">搜索条件</param>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string productCategoryGid, string searchText = "")
        {
            // Rows are listed for one category found by Gid. The factory receives null as its
            // first argument, followed by the rows as loaded.
            var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(productCategoryGid.ToGuid());
            if (productCategory == null)
                return await ErrorAsync(ResponseCode.InternalServerError, "products.productCategory.Name");

            var items = await _productCategoryBomService.GetListAsync(productCategory.Id);
            ProductCategoryBomListModel model = await _productCategoryBomModelFactory.PrepareProductCategoryBomListModelAsync(null, items);

            return Json(model);
        }
        #endregion 列表查询

        #region 修改排序 - new

        /// <summary>
        /// 修改选项排序
        /// </summary>
        /// <param name="models">商品列表</param>
        /// <returns></returns>
        [HttpPost("drag")]
        public async Task<IActionResult> PostDrag([FromBody] IList<ProductCategoryBomModel> models)
        {
            if (models == null || models.Count == 0)
                return Error(ResponseCode.InternalServerError, "信息不能为空");

            List<ProductCategoryBom> productCategoryBomList = new List<ProductCategoryBom>();

            // Positions are assigned from 1 in the order the client posted the models: a posted
            // order of rows C, A, B gives C = 1, A = 2, B = 3. Only each model's Id is read.
            var displayOrder = 1;
            foreach (var model in models)
            {
                var productCategoryBom = await _productCategoryBomService.GetEntityByIdAsync(model.Id);
                productCategoryBom.DisplayOrder = displayOrder;
                displayOrder++;
                productCategoryBomList.Add(productCategoryBom);
            }
            // All renumbered rows are saved with a single UpdateAsync call on the list after the
            // loop.
            await _productCategoryBomService.UpdateAsync(productCategoryBomList);

            return Success();
        }

        #endregion 修改排序
    }
}
