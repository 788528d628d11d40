/*
 * Exposes HTTP endpoints that read, create, edit, delete, list and reorder the attributes of a
 * product category, along with their per-language names. Each action checks route and body input
 * against the stored category and attribute, then maps between ProductCategoryAttributeModel and
 * the ProductCategoryAttribute entity and writes through the attribute service. UpdateLocalesAsync
 * runs after every insert or update, so the localized names attach to an entity that has already
 * been persisted. An attribute's Key is lowercased and stripped of spaces on write, and it must be
 * unique within its category. When Put changes a Key, the new key is pushed into four other record
 * services that refer to attributes by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Controllers;
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Localization;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Products.Parameters;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Products
{
    /// <summary>
    /// 产品分类属性服务
    /// </summary>
    [Route("api/products/productcategory/attribute")]
    public class ProductCategoryAttributeController : BaseSystemConfigController
    {
        #region Services
        private readonly IProductCategoryAttributeService _productCategoryAttributeService;
        private readonly IProductCategoryService _productCategoryService;
        /// <summary>
        /// Together with the field record, display field and order product services below, used
        /// only by Put to rewrite stored references when an attribute's Key changes.
        /// </summary>
        private readonly IProductAttributeRecordService _productAttributeRecordService;
        private readonly IProductFieldRecordService _productFieldRecordService;
        private readonly IProductDisplayFieldService _productDisplayFieldService;
        private readonly IOrderProductRecordService _orderProductRecordService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly IProductCategoryAttributeModelFactory _productCategoryAttributeModelFactory;
        #endregion

        #region Ctor
        public ProductCategoryAttributeController(
            IProductCategoryAttributeService productCategoryAttributeService,
            IProductCategoryService productCategoryService,
            IProductAttributeRecordService productAttributeRecordService,
            IProductFieldRecordService productFieldRecordService,
            IProductDisplayFieldService productDisplayFieldService,
            IOrderProductRecordService orderProductRecordService,
            ILocalizedEntityService localizedEntityService,
            IProductCategoryAttributeModelFactory productCategoryAttributeModelFactory)
        {
            _productCategoryAttributeService = productCategoryAttributeService;
            _productCategoryService = productCategoryService;
            _productAttributeRecordService = productAttributeRecordService;
            _productFieldRecordService = productFieldRecordService;
            _productDisplayFieldService = productDisplayFieldService;
            _orderProductRecordService = orderProductRecordService;
            _localizedEntityService = localizedEntityService;
            _productCategoryAttributeModelFactory = productCategoryAttributeModelFactory;
        }
        #endregion


        #region Methods

        /// <summary>
        /// 获取记录
        /// </summary>
        /// <returns></returns>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid, string productCategoryGid)
        {
            //检查
            var productCategoryAttribute = await _productCategoryAttributeService.GetProductCategoryAttributeByGuidAsync(gid.ToGuid());
            // A missing attribute is an error unless gid is "create" in any letter case, which
            // asks for a blank model for a new attribute.
            if (productCategoryAttribute == null && gid.ToLower().Equals("create") == false)
                return await ErrorAsync(ResponseCode.BadRequest, "products.productCategoryAttribute.Name");
            var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(productCategoryGid.ToGuid());
            // The category is required only when no existing attribute was found, as in create
            // mode; an existing attribute is returned even if productCategoryGid matches no
            // category.
            if (productCategoryAttribute == null && productCategory == null)
                return await ErrorAsync(ResponseCode.BadRequest, "products.productCategory.Name");

            var productCategoryAttributeModel = new ProductCategoryAttributeModel()
            {
                ProductCategoryGid = productCategoryGid,
            };
            // In create mode the factory gets a null entity and a model seeded with
            // ProductCategoryGid from the query string; otherwise it gets the stored attribute.
            productCategoryAttributeModel = await _productCategoryAttributeModelFactory.PrepareProductCategoryAttributeModelAsync(productCategoryAttributeModel, productCategoryAttribute);

            return Json(productCategoryAttributeModel);
        }

        /// <summary>
        /// 添加记录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost()]
        public async Task<IActionResult> Post([FromBody] ProductCategoryAttributeModel model)
        {
            //检查
            model.Key = CommonHelper.RemoveSpaces(model.Key).ToLower();

            // Post identifies the category by the system name in the body, whereas Get and GetList
            // take the category Gid.
            var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(model.ProductCategorySystemName);
            if (productCategory == null)
                return await ErrorAsync(ResponseCode.BadRequest, "products.productCategory.Name");
            if (string.IsNullOrWhiteSpace(model.Name))
                return Error(ResponseCode.BadRequest, "属性名称不能为空");
            // An empty Key is allowed here and is replaced after the insert; a supplied Key must
            // contain "product_", so "product_color" passes and "color" is rejected.
            if (string.IsNullOrEmpty(model.Key) == false)
            {
                if (!model.Key.Contains("product_"))
                    return Error(ResponseCode.InternalServerError, "Key必须以“product_”开头命名");
            }

            var productCategoryAttributeList = (await _productCategoryAttributeService.GetListAsync(productCategory.Id)).ToList();
            // Name and Key uniqueness are checked only among attributes of the same category,
            // using case-sensitive ordinal Equals, so "Size" and "size" count as different names.
            if (productCategoryAttributeList.Find(ca => ca.Name.Equals(model.Name)) != null)
                return Error(ResponseCode.InternalServerError, "属性名称已存在");
            if (!string.IsNullOrEmpty(model.Key) && productCategoryAttributeList.Find(ca => ca.Key.Equals(model.Key)) != null)
                return Error(ResponseCode.InternalServerError, "Key名称已存在");

            var entity = model.ToEntity<ProductCategoryAttribute>();
            entity.Gid = Guid.NewGuid();
            entity.ProductCategoryId = productCategory.Id;
            // The new attribute goes to the end of the list: one more than the DisplayOrder of the
            // last element GetListAsync returned, so orders 1, 2, 4 give 5; an empty category
            // starts at 1.
            entity.DisplayOrder = productCategoryAttributeList.Count == 0 ? 1 : productCategoryAttributeList.LastOrDefault().DisplayOrder + 1;
            // A placeholder key is stored first because the final key is built from entity.Id,
            // which this method reads only after InsertAsync.
            if (string.IsNullOrEmpty(model.Key))
                entity.Key = "product_category_attribute_0";
            await _productCategoryAttributeService.InsertAsync(entity);
            // Localized names are saved after the insert, so they refer to the newly stored
            // entity.
            await UpdateLocalesAsync(entity, model);
            if (string.IsNullOrEmpty(model.Key))
            {
                // This second write replaces the placeholder with the Id-based key from
                // EllevikProductDefaults; it runs only when the caller supplied no Key.
                entity.Key = EllevikProductDefaults.ProductCategoryAttributeControlModelName(entity.Id);
                await _productCategoryAttributeService.UpdateAsync(entity);
            }

            return Success();
        }

        /// <summary>
        /// 修改保存
        /// </summary>
        /// <param name="gid"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromBody] ProductCategoryAttributeModel model)
        {
            //检查
            model.Key = CommonHelper.RemoveSpaces(model.Key).ToLower();

            // Unlike Post, Put requires a non-blank Key, and the same "product_" containment rule
            // applies.
            if (string.IsNullOrWhiteSpace(model.Name))
                return Error(ResponseCode.BadRequest, "属性名称不能为空");
            if (string.IsNullOrWhiteSpace(model.Key))
                return Error(ResponseCode.BadRequest, "Key不能为空");

            if (!model.Key.Contains("product_"))
                return Error(ResponseCode.InternalServerError, "Key必须以“product_”开头命名");

            var productCategoryAttribute = await _productCategoryAttributeService.GetProductCategoryAttributeByGuidAsync(gid.ToGuid());
            if (productCategoryAttribute == null)
                return Error(ResponseCode.BadRequest, "属性信息不存在或已删除");

            //原值和当前值不一致时才修改产品字段记录中的属性记录Key
            var original_key = productCategoryAttribute.Key;

            // Duplicates are searched within the stored category of the attribute; a match with
            // the attribute's own Id is ignored, so saving without renaming succeeds.
            var productCategoryAttributeList = (await _productCategoryAttributeService.GetListAsync(productCategoryAttribute.ProductCategoryId)).ToList();
            //判断名称是否重复
            var temp = productCategoryAttributeList.Find(ca => ca.Name.Equals(model.Name));
            if (temp != null && temp.Id != productCategoryAttribute.Id)
                return Error(ResponseCode.InternalServerError, "属性名称已存在");
            //判断Key是否重复
            temp = productCategoryAttributeList.Find(ca => ca.Key.Equals(model.Key));
            if (temp != null && temp.Id != productCategoryAttribute.Id)
                return Error(ResponseCode.InternalServerError, "Key名称已存在");

            // ToEntity copies the model values onto the loaded entity, which is why original_key
            // is read before this line.
            productCategoryAttribute = model.ToEntity(productCategoryAttribute);
            await _productCategoryAttributeService.UpdateAsync(productCategoryAttribute);
            await UpdateLocalesAsync(productCategoryAttribute, model);

            //更新对应数据库表里对应关系Key名称（如果该对应关系存在的话）
            if (productCategoryAttribute.Key.Equals(original_key) == false)
            {
                // Each call passes the new key first and the old key second; none of the four
                // calls run when the key is unchanged.
                await _productAttributeRecordService.UpdateKeysAsync(productCategoryAttribute.Key, original_key);
                await _productFieldRecordService.UpdateKeysAsync(productCategoryAttribute.Key, original_key);
                await _orderProductRecordService.UpdateKeysAsync(productCategoryAttribute.Key, original_key);
                await _productDisplayFieldService.UpdateKeysAsync(productCategoryAttribute.Key, original_key);
            }

            return Success();
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="gid"></param>
        /// <returns></returns>
        [HttpDelete("{gid}")]
        public async Task<IActionResult> Delete(string gid)
        {
            //检查
            var productCategoryAttribute = await _productCategoryAttributeService.GetProductCategoryAttributeByGuidAsync(gid.ToGuid());
            if (productCategoryAttribute == null)
                return Error(ResponseCode.BadRequest, "属性信息不存在或已删除");

            // Deletion goes through the attribute service only; this method makes no other calls
            // for the attribute's values or key references.
            await _productCategoryAttributeService.DeleteAsync(productCategoryAttribute);

            return Success();
        }

        /// <summary>
        /// 查询记录信息
        /// </summary>
        /// <param name="productCategoryGid"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string productCategoryGid, string searchText = "")
        {
            var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(productCategoryGid.ToGuid());
            if (productCategory == null)
                return await ErrorAsync(ResponseCode.BadRequest, "products.productCategory.Name");

            // Passes default for the second parameter of GetListAsync, and the factory below
            // receives no search model, only the attribute list.
            var productCategoryAttributes = await _productCategoryAttributeService.GetListAsync(productCategory.Id, default);

            var model = await _productCategoryAttributeModelFactory.PrepareProductCategoryAttributeListModelAsync(null, productCategoryAttributes);

            return Json(model);
        }

        /// <summary>
        /// 拖动排序
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        [HttpPost("drag")]
        public async Task<IActionResult> PostDrag([FromBody] IList<ProductCategoryAttributeModel> models)
        {
            // An empty or missing body is rejected before any lookup.
            if (models == null || models.Count == 0)
                return Error(ResponseCode.BadRequest, "信息不能为空");

            var productCategoryAttributeList = new List<ProductCategoryAttribute>();
            var displayOrder = 1;

            foreach (var model in models)
            {
                var productCategoryAttribute = await _productCategoryAttributeService.GetProductCategoryAttributeByGuidAsync(model.Gid.ToGuid());
                // The new order comes from each item's position in the request body: the first
                // item gets 1, the second 2, and so on; attributes left out of the body keep their
                // old DisplayOrder.
                productCategoryAttribute.DisplayOrder = displayOrder++;
                productCategoryAttributeList.Add(productCategoryAttribute);
            }

            // All reordered attributes are saved in a single UpdateAsync call that takes the whole
            // list.
            await _productCategoryAttributeService.UpdateAsync(productCategoryAttributeList);

            return Success();
        }

        //多语言
        protected virtual async Task UpdateLocalesAsync(ProductCategoryAttribute productCategoryAttribute, ProductCategoryAttributeModel model)
        {
            // Only Name is localized; one value is saved for each Locales entry under its
            // LanguageId, and an empty Locales list writes nothing.
            foreach (var localized in model.Locales)
                await _localizedEntityService.SaveLocalizedValueAsync(productCategoryAttribute, x => x.Name, localized.Name, localized.LanguageId);
        }

        #endregion
    }
}
