/*
 * Exposes HTTP endpoints for the values of a product category attribute: read one, create, edit,
 * delete, list, reorder, and store per-language names. Values are addressed by integer Id and link
 * to their parent through ProductAttributeId. The parent attribute is looked up by Gid in Get and
 * GetList, but by the integer model.AttributeId in Post and Put. Names are unique within one
 * attribute, new values are placed after the last DisplayOrder, and UpdateLocalesAsync runs after
 * each insert or update to save localized names.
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
using Ellevik.Services.Products;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Products
{
    /// <summary>
    /// 产品字段值服务
    /// </summary>
    [Route("api/products/productcategory/attribute/value")]
    public class ProductCategoryAttributeValueController : BaseSystemConfigController
    {
        #region Services
        private readonly IProductCategoryAttributeService _productCategoryAttributeService;
        private readonly IProductCategoryAttributeValueService _productCategoryAttributeValueService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly IProductCategoryAttributeModelFactory _productCategoryAttributeModelFactory;        
        #endregion

        #region Ctor
        public ProductCategoryAttributeValueController(
            IProductCategoryAttributeService productCategoryAttributeService,
            IProductCategoryAttributeValueService productCategoryAttributeValueService,
            ILocalizedEntityService localizedEntityService,
            IProductCategoryAttributeModelFactory productCategoryAttributeModelFactory)
        {
            _productCategoryAttributeService = productCategoryAttributeService;
            _productCategoryAttributeValueService = productCategoryAttributeValueService;
            _localizedEntityService = localizedEntityService;
            _productCategoryAttributeModelFactory = productCategoryAttributeModelFactory;
        }
        #endregion


        #region Methods

        /// <summary>
        /// 获取记录
        /// </summary>
        /// <returns></returns>
        [HttpGet("{id}")]
        public async Task<IActionResult> Get(int id, string productCategoryAttributeGid)
        {
            //检查
            var productCategoryAttribute = await _productCategoryAttributeService.GetProductCategoryAttributeByGuidAsync(productCategoryAttributeGid.ToGuid());
            // The parent attribute must exist, even when a blank model is requested.
            if (productCategoryAttribute == null)
                return await ErrorAsync(ResponseCode.BadRequest, "products.productCategoryAttribute.Name");
            var productCategoryAttributeValue = await _productCategoryAttributeValueService.GetEntityByIdAsync(id);
            // An id of 0 or below with no stored value means create mode: the factory then
            // receives a null entity and returns a blank model.
            if (productCategoryAttributeValue == null && id > 0)
                return await ErrorAsync(ResponseCode.BadRequest, "products.productCategoryAttributeValue.Name");

            var productCategoryAttributeValueModel = new ProductCategoryAttributeValueModel();
            productCategoryAttributeValueModel = await _productCategoryAttributeModelFactory.PrepareProductCategoryAttributeValueModelAsync(productCategoryAttributeValueModel, productCategoryAttributeValue);
            // AttributeId is set after the factory runs, so it always holds the Id of the
            // attribute named by productCategoryAttributeGid, whatever the factory produced.
            productCategoryAttributeValueModel.AttributeId = productCategoryAttribute.Id; 

            return Json(productCategoryAttributeValueModel);
        }

        /// <summary>
        /// 添加记录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost()]
        public async Task<IActionResult> Post([FromBody] ProductCategoryAttributeValueModel model)
        {
            //检查
            var productCategoryAttribute = await _productCategoryAttributeService.GetEntityByIdAsync(model.AttributeId);
            // Post resolves the parent from the integer AttributeId in the body, not from a Gid.
            if (productCategoryAttribute == null)
                return await ErrorAsync(ResponseCode.BadRequest, "customers.ProductCategoryValue.name");
            if (string.IsNullOrWhiteSpace(model.Name))
                return await ErrorAsync(ResponseCode.BadRequest, "customers.ProductCategoryValueValue.Field.name");

            var list = (await _productCategoryAttributeValueService.GetListAsync(productCategoryAttribute.Id)).ToList();
            // A duplicate name within the same attribute is rejected with Conflict; Equals is
            // ordinal and case-sensitive, so "Red" and "red" are both accepted.
            if (list.Find(ca => ca.Name.Equals(model.Name)) != null)
                return await ErrorAsync(ResponseCode.Conflict, "customers.ProductCategoryValueValue.Field.name");

            var entity = model.ToEntity<ProductCategoryAttributeValue>();
            // Links the value to its parent; the model's AttributeId chooses which parent that is.
            entity.ProductAttributeId = productCategoryAttribute.Id;
            // Uses the same append rule as attributes: the last listed DisplayOrder plus 1, so 3
            // becomes 4, or 1 for an attribute with no values yet.
            entity.DisplayOrder = list.Count == 0 ? 1 : list.LastOrDefault().DisplayOrder + 1;
            await _productCategoryAttributeValueService.InsertAsync(entity);
            // Localized names are saved only after the insert, so they refer to the stored value.
            await UpdateLocalesAsync(entity, model);

            return Success();
        }

        /// <summary>
        /// 修改保存
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] ProductCategoryAttributeValueModel model)
        {
            //检查
            var productCategoryAttribute = await _productCategoryAttributeService.GetEntityByIdAsync(model.AttributeId);
            // Put also resolves the parent by the integer AttributeId from the body, and that
            // parent's value list is used for the duplicate check below.
            if (productCategoryAttribute == null)
                return Error(ResponseCode.BadRequest, "属性信息不存在或已删除");

            if (string.IsNullOrWhiteSpace(model.Name))
                return Error(ResponseCode.BadRequest, "属性值不能为空");

            var productCategoryAttributeValue = await _productCategoryAttributeValueService.GetEntityByIdAsync(id);
            if (productCategoryAttributeValue == null)
                return Error(ResponseCode.BadRequest, "属性值不存在或已删除");

            //判断名称是否重复
            var temp = (await _productCategoryAttributeValueService.GetListAsync(productCategoryAttribute.Id)).ToList().Find(ca => ca.Name.Equals(model.Name));
            // A match with the value's own Id is ignored, so an unchanged name can be saved again.
            if (temp != null && temp.Id != productCategoryAttributeValue.Id)
                return Error(ResponseCode.InternalServerError, "属性值已存在");

            // Copies the model fields onto the loaded entity, so fields the mapping does not cover
            // keep their stored values.
            productCategoryAttributeValue = model.ToEntity(productCategoryAttributeValue);

            await _productCategoryAttributeValueService.UpdateAsync(productCategoryAttributeValue);
            await UpdateLocalesAsync(productCategoryAttributeValue, model);

            return Success();
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            //检查
            var productCategoryAttributeValue = await _productCategoryAttributeValueService.GetEntityByIdAsync(id);
            if (productCategoryAttributeValue == null)
                return Error(ResponseCode.BadRequest, "属性值不存在或已删除");

            // The value is removed by its Id alone; no attribute is consulted.
            await _productCategoryAttributeValueService.DeleteAsync(productCategoryAttributeValue);

            return Success();
        }

        /// <summary>
        /// 查询记录信息
        /// </summary>
        /// <param name="productCategoryAttributeGid"></param>
        /// <param name="searchText"></param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string productCategoryAttributeGid, string searchText = "")
        {
            var productCategoryAttribute = await _productCategoryAttributeService.GetProductCategoryAttributeByGuidAsync(productCategoryAttributeGid.ToGuid());
            if (productCategoryAttribute == null)
                return await ErrorAsync(ResponseCode.BadRequest, "products.productCategoryAttribute.Name");

            // Returns the values of the attribute resolved from its Gid; the factory below
            // receives no search model.
            var productCategoryAttributeValues = await _productCategoryAttributeValueService.GetListAsync(productCategoryAttribute.Id);

            var model = await _productCategoryAttributeModelFactory.PrepareProductCategoryAttributeValueListModelAsync(null, productCategoryAttributeValues);

            return Json(model);
        }

        /// <summary>
        /// 拖动排序
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        [HttpPost("drag")]
        public async Task<IActionResult> PostDrag([FromBody] IList<ProductCategoryAttributeValueModel> models)
        {
            if (models == null || models.Count == 0)
                return Error(ResponseCode.BadRequest, "信息不能为空");

            var productCategoryAttributeValueList = new List<ProductCategoryAttributeValue>();
            var displayOrder = 1;

            foreach (var model in models)
            {
                var productCategoryAttribute = await _productCategoryAttributeValueService.GetEntityByIdAsync(model.Id);
                // DisplayOrder follows position in the request starting at 1, so three items get
                // 1, 2 and 3; each value is fetched by its integer Id.
                productCategoryAttribute.DisplayOrder = displayOrder++;
                productCategoryAttributeValueList.Add(productCategoryAttribute);
            }

            // The reordered values are saved together in a single UpdateAsync call.
            await _productCategoryAttributeValueService.UpdateAsync(productCategoryAttributeValueList);

            return Success();
        }

        //多语言
        protected virtual async Task UpdateLocalesAsync(ProductCategoryAttributeValue productCategoryAttributeValue, ProductCategoryAttributeValueModel model)
        {
            // Saves Name for each language in model.Locales, keyed by LanguageId; an empty list
            // writes nothing.
            foreach (var localized in model.Locales)
                await _localizedEntityService.SaveLocalizedValueAsync(productCategoryAttributeValue, x => x.Name, localized.Name, localized.LanguageId);
        }

        #endregion
    }
}
