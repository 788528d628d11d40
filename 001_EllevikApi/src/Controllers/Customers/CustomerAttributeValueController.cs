/*
 * Serves the HTTP endpoints that read, create, update, delete, list and reorder the values
 * belonging to one customer attribute. Get, GetList, Post and Put first load the parent attribute
 * through the attribute service and refuse the request when it is missing, then work on the values
 * through the value service. Names are kept unique within one attribute by loading all of that
 * attribute's values and comparing names in memory. After an insert or update, UpdateLocalesAsync
 * writes the per-language names from the model. Display order starts at 1, is set on insert and is
 * rewritten for all given values by the drag endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories.Configuration;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Mvc.Filters;
using Ellevik.Api.Models.Configuration;
using Ellevik.Core.Domain.Customers;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Customers
{
    /// <summary>
    /// 客户属性值
    /// </summary>
    [Route("api/customers/customer/attribute/value")]
    public class CustomerAttributeValueController : BaseSystemConfigController
    {
        /// <summary>
        /// Supplied through the constructor: the attribute and value services do the lookups and
        /// writes, the localized entity service stores per-language names and the factory builds
        /// the response models.
        /// </summary>
        private ICustomerAttributeService _customerAttributeService;
        private ICustomerAttributeValueService _customerAttributeValueService;
        private ILocalizedEntityService _localizedEntityService;
        private ICustomerAttributeModelFactory _customerAttributeModelFactory;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="customerAttributeService"></param>
        /// <param name="customerAttributeValueService"></param>
        /// <param name="localizedEntityService"></param>
        /// <param name="customerAttributeModelFactory"></param>
        public CustomerAttributeValueController(ICustomerAttributeService customerAttributeService,
            ICustomerAttributeValueService customerAttributeValueService,
            ILocalizedEntityService localizedEntityService,
            ICustomerAttributeModelFactory customerAttributeModelFactory)
        {
            _customerAttributeService = customerAttributeService;
            _customerAttributeValueService = customerAttributeValueService;
            _localizedEntityService = localizedEntityService;
            _customerAttributeModelFactory = customerAttributeModelFactory;
        }

        /// <summary>
        /// 按Id获取客户属性值
        /// </summary>
        /// <param name="id">客户属性值Id</param>
        /// <param name="attributeId">客户属性Id</param>
        /// <returns></returns>
        [HttpGet("{id}")]
        public async Task<IActionResult> Get(int id, int attributeId)
        {
            // The attribute is checked before the value, so an unknown attributeId answers
            // not-found even when id itself exists.
            var customerAttribute = await _customerAttributeService.GetEntityByIdAsync(attributeId);
            if (customerAttribute == null)
                return Error(ResponseCode.NotFound, msg: "信息不存在或已删除");
            var customerAttributeValue = await _customerAttributeValueService.GetEntityByIdAsync(id);
            // A missing value is only an error when id is positive; for id 0 or below the factory
            // receives null together with a model carrying just AttributeId.
            if (customerAttributeValue == null && id > 0)
                return Error(ResponseCode.NotFound, msg: "信息不存在或已删除");
            var model = new CustomerAttributeValueModel() { AttributeId = attributeId };
            model = await _customerAttributeModelFactory.PrepareCustomerAttributeValueModelAsync(model, customerAttributeValue);
            return Json(model);
        }

        /// <summary>
        /// 添加客户属性值
        /// </summary>
        /// <param name="model">客户属性值信息</param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] CustomerAttributeValueModel model)
        {
            var customerAttribute = await _customerAttributeService.GetEntityByIdAsync(model.AttributeId);
            if (customerAttribute == null)
                return await ErrorAsync(ResponseCode.NotFound, "customers.CustomerAttribute.name");
            if (string.IsNullOrWhiteSpace(model.Name))
                return await ErrorAsync(ResponseCode.NotFound, "customers.CustomerAttributeValue.Field.name");
            // All values of the attribute are loaded once and serve both the duplicate-name check
            // and the next display order.
            var customerAttributeValues = (await _customerAttributeValueService.GetListAsync(customerAttribute.Id)).ToList();
            // string.Equals here is ordinal and case-sensitive, so "Red" and "red" count as
            // different names.
            var repeate = customerAttributeValues.Find(ca => ca.Name.Equals(model.Name));
            if (repeate != null)
                return await ErrorAsync(ResponseCode.Conflict, "customers.CustomerAttributeValue.Field.name");
            var customerAttributeValue = model.ToEntity<CustomerAttributeValue>();
            // The new value goes after the last loaded one: with existing orders 1, 2 and 5 the
            // last is 5 and the new value gets 6, while an attribute with no values starts at 1.
            // This depends on GetListAsync returning the highest order last.
            customerAttributeValue.DisplayOrder = customerAttributeValues.Count == 0 ? 1 : customerAttributeValues.LastOrDefault().DisplayOrder + 1;
            await _customerAttributeValueService.InsertAsync(customerAttributeValue);
            // Localized names are written after InsertAsync so they are attached to the entity
            // that was just stored.
            await UpdateLocalesAsync(customerAttributeValue, model);
            return Success(null);
        }

        /// <summary>
        /// 修改客户属性值
        /// </summary>
        /// <param name="id">客户属性值Id</param>
        /// <param name="model">客户属性值信息</param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] CustomerAttributeValueModel model)
        {
            var customerAttribute = await _customerAttributeService.GetEntityByIdAsync(model.AttributeId);
            if (customerAttribute == null)
                return Error(ResponseCode.NotFound, msg: "属性信息不存在或已删除");

            if (string.IsNullOrWhiteSpace(model.Name))
                return Error(ResponseCode.NotFound, msg: "属性值不能为空");

            var customerAttributeValue = await _customerAttributeValueService.GetEntityByIdAsync(id);
            if (customerAttributeValue == null)
                return Error(ResponseCode.NotFound, msg: "属性值不存在或已删除");
            var allValues = (await _customerAttributeValueService.GetListAsync(customerAttribute.Id)).ToList();
            // A match on the value's own Id is let through below, so saving a value under its
            // unchanged name passes.
            var repeate = allValues.Find(ca => ca.Name.Equals(model.Name));
            if (repeate != null && repeate.Id != customerAttributeValue.Id)
                return Error(ResponseCode.InternalServerError, msg: "属性值已存在");
            // The overload taking the loaded entity maps the model onto it, and that entity is
            // what UpdateAsync and UpdateLocalesAsync receive.
            customerAttributeValue = model.ToEntity(customerAttributeValue);
            await _customerAttributeValueService.UpdateAsync(customerAttributeValue);
            await UpdateLocalesAsync(customerAttributeValue, model);
            return Success(null);
        }

        /// <summary>
        /// 删除客户属性值
        /// </summary>
        /// <param name="id">客户属性值Id</param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            // Deletion needs only the value's Id; the parent attribute is not loaded or checked.
            var customerAttributeValue = await _customerAttributeValueService.GetEntityByIdAsync(id);
            if (customerAttributeValue == null)
                return Error(ResponseCode.NotFound, msg: "属性值不存在或已删除");
            await _customerAttributeValueService.DeleteAsync(customerAttributeValue);
            return Success(null);
        }

        /// <summary>
        /// 客户属性值列表
        /// </summary>
        /// <param name="attributeId">客户属性Id</param>
        /// <param name="searchText">搜索字符串</param>
        /// <param name="page">页码</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(int attributeId, string searchText = "", int page = 1, int pageSize = int.MaxValue)
        {
            var customerAttribute = await _customerAttributeService.GetEntityByIdAsync(attributeId);
            if (customerAttribute == null)
                return Error(ResponseCode.NotFound, msg: "信息不存在或已删除");

            // The full list for the attribute is handed to the factory with Page and PageSize on
            // the model; the default pageSize of int.MaxValue puts every value on one page.
            var model = new CustomerAttributeValuePagedListModel { Page = page, PageSize = pageSize };            
            var values = await _customerAttributeValueService.GetListAsync(attributeId);
            model = await _customerAttributeModelFactory.PrepareCustomerAttributeValuePagedListModelAsync(model, values);
            return Json(model);
        }

        /// <summary>
        /// 保存客户属性值排序
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        [HttpPost("drag")]
        public async Task<IActionResult> PostDrag([FromBody] IList<CustomerAttributeValueModel> models)
        {
            // A null or empty body is rejected before any order is changed.
            if (models == null || models.Count == 0)
                return Error(ResponseCode.NotFound, msg: "信息不能为空");
            var customerAttributeValDrags = new List<CustomerAttributeValue>();
            // Orders follow the position in the request: the first item gets 1, the third gets 3.
            // Only each item's Id is read; the other fields of the models are ignored.
            int displayOrder = 1;
            foreach (var item in models)
            {
                var customerAttributeValue = await _customerAttributeValueService.GetEntityByIdAsync(item.Id);
                customerAttributeValue.DisplayOrder = displayOrder;
                displayOrder++;
                customerAttributeValDrags.Add(customerAttributeValue);
            }            
            // All changed entities are saved with one UpdateAsync call on the list after the loop.
            await _customerAttributeValueService.UpdateAsync(customerAttributeValDrags);
            return Success(null);
        }

        /// <summary>
        /// Saves the Name of each entry in model.Locales under its LanguageId, one
        /// SaveLocalizedValueAsync call per entry; an empty Locales list writes nothing.
        /// </summary>
        protected virtual async Task UpdateLocalesAsync(CustomerAttributeValue customerAttributeValue, CustomerAttributeValueModel model)
        {
            foreach (var localized in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(customerAttributeValue,
                    x => x.Name,
                    localized.Name,
                    localized.LanguageId);
            }
        }
    }    
}
