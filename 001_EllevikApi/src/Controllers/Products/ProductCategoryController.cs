/*
 * Handles the product category tree under api/products/[controller]: fetching a category for
 * editing, creating, updating and deleting categories addressed by Gid, and listing them as a
 * tree. A category's parent comes from the last Gid in the client's SelectParentProductCategory
 * array, resolved to a stored Id, or 0 when none is found. Writes go through the category service.
 * Eight localized text fields are then saved for each language through the localized entity
 * service. Read models come from the category model factory.
 */
using Autofac;
using Ellevik.Api.Factories;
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
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;

namespace Ellevik.Api.Controllers.Products
{
    /// <summary>
    /// 商品分类
    /// </summary>
    [Route("api/products/[controller]")]
    public class ProductCategoryController : BaseAuthorizeController
    {
        #region Fields
        private readonly IProductCategoryService _productCategoryService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;

        #endregion Fields

        #region Ctor
        /// <summary>
        /// 商品分类
        /// </summary>
        /// <param name="productCategoryService"></param>
        /// <param name="localizedEntityService"></param>
        /// <param name="productCategoryModelFactory"></param>
        public ProductCategoryController(IProductCategoryService productCategoryService, ILocalizedEntityService localizedEntityService
            , IProductCategoryModelFactory productCategoryModelFactory)
        {
            _productCategoryService = productCategoryService;
            _localizedEntityService = localizedEntityService;
            _productCategoryModelFactory = productCategoryModelFactory;
        }

        #endregion Ctor

        #region Utilities

        /// <summary>
        /// For each entry in model.Locales, saves Name, ProductNoLabel, WeightLabel,
        /// NetWeightLabel, Sku, WeightSku, ProductSizeSku and Description under that entry's
        /// LanguageId, which is eight writes per language.
        /// </summary>
        protected virtual async Task UpdateLocalesAsync(ProductCategory productCategory, ProductCategoryModel model)
        {
            foreach (var localized in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(productCategory,
                    x => x.Name,
                    localized.Name,
                    localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(productCategory,
                    x => x.ProductNoLabel,
                    localized.ProductNoLabel,
                    localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(productCategory,
                    x => x.WeightLabel,
                    localized.WeightLabel,
                    localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(productCategory,
                    x => x.NetWeightLabel,
                    localized.NetWeightLabel,
                    localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(productCategory,
                    x => x.Sku,
                    localized.Sku,
                    localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(productCategory,
                    x => x.WeightSku,
                    localized.WeightSku,
                    localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(productCategory,
                    x => x.ProductSizeSku,
                    localized.ProductSizeSku,
                    localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(productCategory,
                    x => x.Description,
                    localized.Description,
                    localized.LanguageId);
            }
        }

        #endregion Utilities


        #region Post Put Delete

        /// <param name="gid"></param>
        /// <returns></returns>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid)
        {
            var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(gid.ToGuid());
            // A Gid that matches nothing is accepted only when it is the word "create" in any
            // case; the factory then receives a null category and prepares an empty model.
            if (productCategory == null && !gid.ToLower().Equals("create"))
                return Error(ResponseCode.InternalServerError, "该商品分类信息不存在或已删除");

            var model = new ProductCategoryModel();
            model = await _productCategoryModelFactory.PrepareProductCategoryModelAsync(model, productCategory);
            return Json(model);
        }

        /// <summary>
        /// add
        /// </summary>
        /// <param name="model"></param>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] ProductCategoryModel model)
        {
            // Only the name is validated. The new category then gets a fresh Gid and the current
            // store's Id, which overwrite whatever the model mapping produced.
            if (string.IsNullOrWhiteSpace(model.Name))
            {
                return Error(ResponseCode.InternalServerError, "商品分类名称不能为空");
            }

            var parentGid = "";
            var productCategory = model.ToEntity<ProductCategory>();
            productCategory.StoreId = CurrentStore.Id;
            productCategory.Gid = Guid.NewGuid();

            // The last element of SelectParentProductCategory is taken as the parent: for ["a",
            // "b", "c"] the parent Gid is "c". An empty array leaves parentGid as an empty string.
            if (model.SelectParentProductCategory.Length > 0)
            {
                parentGid = model.SelectParentProductCategory[model.SelectParentProductCategory.Length - 1]; //上级

            }

            var parentproductCategory = await _productCategoryService.GetProductCategoryByGidAsync(parentGid.ToGuid());
            // When the lookup finds no category, the ?? operator makes the new category a root
            // with ParentProductCategoryId 0.
            productCategory.ParentProductCategoryId = parentproductCategory?.Id ?? 0;

            await _productCategoryService.InsertAsync(productCategory);

            //locales
            await UpdateLocalesAsync(productCategory, model);

            return Success();
        }

        /// <summary>
        /// put
        /// </summary>
        /// <param name="gid"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromBody] ProductCategoryModel model)
        {
            var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(gid.ToGuid());
            if (productCategory == null)
                return Error(ResponseCode.InternalServerError, "该商品分类信息不存在或已删除");
            // The parent stored before the edit is kept so it can be put back if the new choice is
            // rejected by the check below.
            var storedParentId = productCategory.ParentProductCategoryId;

            var parentGid = "";
            if (model.SelectParentProductCategory.Length > 0)
            {
                parentGid = model.SelectParentProductCategory[model.SelectParentProductCategory.Length - 1]; //上级

            }

            // Mapping onto the loaded entity happens before the parent is resolved, so the parent
            // set next replaces whatever the mapping wrote.
            productCategory = model.ToEntity(productCategory);
            var parentproductCategory = await _productCategoryService.GetProductCategoryByGidAsync(parentGid.ToGuid());
            // The lambda passed to the check maps a category Id to its stored parent Id, giving 0
            // when no category has that Id.
            productCategory.ParentProductCategoryId = parentproductCategory?.Id ?? 0;
            // A parent that is the category itself or one of its descendants keeps the stored parent.
            if (await CommonHelper.IsSelfOrDescendantAsync(productCategory.Id, productCategory.ParentProductCategoryId,
                    async id => (await _productCategoryService.GetEntityByIdAsync(id))?.ParentProductCategoryId ?? 0))
                productCategory.ParentProductCategoryId = storedParentId;

            // The save comes after the parent check, so a rejected parent is never written.
            await _productCategoryService.UpdateAsync(productCategory);

            //locales
            await UpdateLocalesAsync(productCategory, model);
            return Success();
        }

        /// <summary>
        /// delete
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        [HttpDelete("{guid}")]
        public async Task<IActionResult> Delete(string guid)
        {
            var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(guid.ToGuid());

            if (productCategory == null)
                return Error(ResponseCode.InternalServerError, "该商品分类信息不存在");

            // Loads every category, hidden ones included, with int.MaxValue as page size, then
            // searches the list in memory for direct children. Only one level is checked, and any
            // child blocks the delete.
            var productCategoryList = (await _productCategoryService.GetPagedListAsync("", false, 0, int.MaxValue, true)).ToList();
            var pList = productCategoryList.FindAll(pc => pc.ParentProductCategoryId == productCategory.Id);
            if (pList.Any())
                return Error(ResponseCode.InternalServerError, "请先删除下级分类信息");

            await _productCategoryService.DeleteAsync(productCategory);

            return Success();
        }

        #endregion Post Put Delete

        #region 列表查询

        /// <summary>
        /// 分类列表查询
        /// </summary>
        /// <param name="searchText">搜索条件</param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "")
        {
            // Page index 0 with int.MaxValue as page size returns all matches in one page, hidden
            // categories included, and the factory builds the tree from that flat list.
            var productCategorys = await _productCategoryService.GetPagedListAsync(searchText, false, pageIndex: 0, pageSize: int.MaxValue, showHidden: true);

            var treeListModel = await _productCategoryModelFactory.PrepareProductCategoryTreeListModelAsync(productCategorys);
            return Json(treeListModel);
        }


        #endregion 列表查询
    }

}
