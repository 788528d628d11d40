/*
 * Handles customer attribute definitions: reading, creating, editing, deleting, listing and
 * reordering them. Create and edit both load the full attribute list once, reject a duplicate name
 * or key, map the request model onto an entity with ToEntity, persist it, and then save its
 * localized names through UpdateLocalesAsync. When a create request has no key, the attribute is
 * inserted with a temporary key, and after the insert that key is replaced by one built from the
 * new Id. An edit that changes the key also rewrites generic attribute records stored under the
 * old key, so values already saved for customers follow the rename.
 */
using Ellevik.Api.Factories.Configuration;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Configuration;
using Ellevik.Core.Domain.Customers;
using Ellevik.Services.Common;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc;
using System.Linq;

namespace Ellevik.Api.Controllers.Customers
{
    /// <summary>
    /// 客户属性
    /// </summary>
    [Route("api/customers/customer/attribute")]
    public class CustomerAttributeController : BaseSystemConfigController
    {
        #region 变量

        private readonly ICustomerAttributeService _customerAttributeService;
        /// <summary>
        /// Used only by Put, to move generic attribute records from an attribute's old key to its
        /// new key when the key is edited.
        /// </summary>
        private readonly IGenericAttributeRecordService _genericAttributeService;
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly ICustomerAttributeModelFactory _customerAttributeModelFactory;

        #endregion

        #region 构造

        public CustomerAttributeController(ICustomerAttributeService customerAttributeService,
            IGenericAttributeRecordService genericAttributeService,
            ILocalizedEntityService localizedEntityService,
            ICustomerAttributeModelFactory customerAttributeModelFactory)
        {
            _customerAttributeService = customerAttributeService;
            _genericAttributeService = genericAttributeService;
            _localizedEntityService = localizedEntityService;
            _customerAttributeModelFactory = customerAttributeModelFactory;
        }

        #endregion

        #region ICRUD
        /// <summary>
        /// 获取（详情）
        /// </summary>
        /// <param name="id">自增Id</param>
        /// <returns></returns>
        [HttpGet("{id}")]
        public async Task<IActionResult> Get(int id)
        {
            var entity = await _customerAttributeService.GetEntityByIdAsync(id);
            // A missing entity is an error only for a positive id. For id 0, or any negative id,
            // the factory receives a null entity and fills the fresh model on its own.
            if (entity == null && id > 0)
            {
                return Error(ResponseCode.NotFound, "信息不存在或已删除");
            }
            var model = await _customerAttributeModelFactory.PrepareCustomerAttributeModelAsync(new CustomerAttributeModel(), entity);
            return Json(model);
        }
        /// <summary>
        /// 新建（提交）
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] CustomerAttributeModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Name))
            {
                return Error(ResponseCode.NotFound, "属性名称不能为空");
            }
            if (!string.IsNullOrEmpty(model.Key) && !model.Key.Contains("customer_"))
            {
                return Error(ResponseCode.InternalServerError, "Key必须以“customer_”开头命名");
            }
            // This single snapshot feeds both duplicate checks and the next display order, so all
            // three decisions see the same set of attributes.
            var existingCustomerAttributes = (await _customerAttributeService.GetListAsync(false)).ToList();
            
            // string.Equals here is ordinal and case-sensitive, so "Level" and "level" count as
            // different names.
            if (existingCustomerAttributes.Find(ca => ca.Name.Equals(model.Name)) != null)
            {
                return Error(ResponseCode.InternalServerError, "属性名称已存在");
            }
            // A request with an empty key skips this check, because the code after the insert
            // generates its key.
            if (!string.IsNullOrEmpty(model.Key) && existingCustomerAttributes.Find(ca => ca.Key.Equals(model.Key)) != null)
            {
                return Error(ResponseCode.InternalServerError, "Key名称已存在");
            }

            var customerAttribute = model.ToEntity<CustomerAttribute>();
            // The new attribute goes one place after the last element of the snapshot. If the list
            // ends with DisplayOrder 7, it gets 8; if the list is empty, it gets 1.
            customerAttribute.DisplayOrder = existingCustomerAttributes.Count == 0 ? 1 : existingCustomerAttributes.LastOrDefault().DisplayOrder + 1;
            if (string.IsNullOrEmpty(model.Key))
                customerAttribute.Key = "customer_";
            await _customerAttributeService.InsertAsync(customerAttribute);
            // Runs after InsertAsync, so the entity handed to the localization service already
            // carries its assigned Id.
            await UpdateLocalesAsync(customerAttribute, model);
            if (string.IsNullOrEmpty(model.Key))
            {
                // The second write stores the key built by CustomerAttributeControlModelName from
                // the new Id. Without UpdateAsync, the temporary key would stay in storage.
                customerAttribute.Key = EllevikCustomerDefaults.CustomerAttributeControlModelName(customerAttribute.Id);
                await _customerAttributeService.UpdateAsync(customerAttribute);
            }
            return Success();
        }

        /// <summary>
        /// 修改（提交）
        /// </summary>
        /// <param name="id"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody] CustomerAttributeModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Name))
            {
                return Error(ResponseCode.NotFound, "属性名称不能为空");
            }
            // Unlike Post, an edit must supply a key. There is no generation step here to fill an
            // empty one.
            if (string.IsNullOrWhiteSpace(model.Key))
            {
                return Error(ResponseCode.NotFound, "Key不能为空");
            }
            var customerAttribute = await _customerAttributeService.GetEntityByIdAsync(id);
            if (customerAttribute == null)
            {
                return Error(ResponseCode.NotFound, "属性信息不存在或已删除");
            }
            // Captured before ToEntity maps the model onto this same instance, which would
            // otherwise leave nothing to compare against.
            var original_key = customerAttribute.Key;
            var existingCustomerAttributes = (await _customerAttributeService.GetListAsync(false)).ToList();
            
            var existingCustomerAttribute = existingCustomerAttributes.Find(ca => ca.Name.Equals(model.Name));
            // A match on the attribute being edited is allowed, so an edit that keeps the same
            // name passes. Only a different Id with that name is rejected.
            if (existingCustomerAttribute != null && existingCustomerAttribute.Id != customerAttribute.Id)
            {
                return Error(ResponseCode.InternalServerError, "属性名称已存在");
            }
            existingCustomerAttribute = existingCustomerAttributes.Find(ca => ca.Key.Equals(model.Key));
            if (existingCustomerAttribute != null && existingCustomerAttribute.Id != customerAttribute.Id)
            {
                return Error(ResponseCode.InternalServerError, "Key名称已存在");
            }

            // Maps the model onto the loaded instance instead of creating a new entity, so the Id
            // and any fields the mapping leaves out are kept.
            customerAttribute = model.ToEntity(customerAttribute);
            await _customerAttributeService.UpdateAsync(customerAttribute);
            await UpdateLocalesAsync(customerAttribute, model);

            // The comparison is made after mapping. Suppose the key changes from customer_a to
            // customer_b: records in the "customer" group are re-keyed from the original key to
            // the new key.
            if (!customerAttribute.Key.Equals(original_key))
            {
                await _genericAttributeService.UpdateKeysAsync("customer", customerAttribute.Key, original_key);
            }

            return Success();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var customerAttribute = await _customerAttributeService.GetEntityByIdAsync(id);
            if (customerAttribute == null)
            {
                return Error(ResponseCode.NotFound, "属性信息不存在或已删除");
            }
            await _customerAttributeService.DeleteAsync(customerAttribute);
            return Success();
        }

        /// <summary>
        /// 分页集合
        /// </summary>
        /// <param name="searchText">查询条件</param>
        /// <param name="page">索引（页码）</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "", int page = 1, int pageSize = int.MaxValue)
        {
            // The whole list is passed to the factory, and the requested page is cut from Page and
            // PageSize there. With the default pageSize of int.MaxValue, a single page holds every
            // attribute.
            var model = new CustomerAttributePagedListModel() { Page = page, PageSize = pageSize };
            var entities = await _customerAttributeService.GetListAsync(false);
            model = await _customerAttributeModelFactory.PrepareCustomerAttributePagedListModelAsync(model, entities);
            return Json(model);
        }

        /// <summary>
        /// 重新排序
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        [HttpPost("drag")]
        public async Task<IActionResult> PostDrag([FromBody] IList<CustomerAttributeModel> models)
        {
            if (models == null || models.Count == 0)
            {
                return Error(ResponseCode.NotFound, "信息不能为空");
            }
            var customerAttributeList = new List<CustomerAttribute>();
            // The new order follows the position of each item in the request body. The first item
            // gets 1, the second 2, and so on, whatever DisplayOrder values the items carry.
            var displayOrder = 1;
            foreach (var item in models)
            {
                var customerAttribute = await _customerAttributeService.GetEntityByIdAsync(item.Id);
                customerAttribute.DisplayOrder = displayOrder;
                displayOrder++;
                customerAttributeList.Add(customerAttribute);
            }
            // All reordered entities are written in one UpdateAsync call after the loop, rather
            // than one call per item.
            await _customerAttributeService.UpdateAsync(customerAttributeList);
            return Success();
        }
        #endregion

        #region 工具

        /// <summary>
        /// Updates the localized properties of a customer attribute
        /// </summary>
        /// <param name="customerAttribute">Customer attribute entity</param>
        /// <param name="model">Customer attribute model</param>
        protected virtual async Task UpdateLocalesAsync(CustomerAttribute customerAttribute, CustomerAttributeModel model)
        {
            // Each locale entry saves only the Name property, under that entry's LanguageId.
            foreach (var localized in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(customerAttribute, x => x.Name, localized.Name, localized.LanguageId);
            }
        }
        #endregion
    }
}
