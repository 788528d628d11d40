/*
 * Exposes HTTP endpoints for creating, reading, updating, deleting, listing and reordering
 * customer attribute records under the supplier product route. Each action goes through the
 * customer attribute service for storage and maps between request models and entities. Post and
 * Put reject names and keys that are already in use. Put also renames the key in generic attribute
 * records when the key changes. GetList and Get hand their results to the model factory, which
 * builds the JSON response.
 */
using Ellevik.Api.Controllers;
using Ellevik.Api.Factories.Configuration;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Configuration;
using Ellevik.Core.Domain.Customers;
using Ellevik.Services.Common;
using Ellevik.Services.Customers;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Suppliers
{
    [Route("api/suppliers/supplierproduct")]
    public class SupplierProductController : BaseSystemConfigController
    {
        #region 构造函数
        /// <summary>
        /// The attribute service does all loading and saving. The generic attribute service is used
        /// only by Put, to carry a key rename over to stored values.
        /// </summary>
        private readonly ICustomerAttributeService _customerAttributeService;
        private readonly IGenericAttributeRecordService _genericAttributeService;
        private readonly ICustomerAttributeModelFactory _customerAttributeModelFactory;
      
       

        public SupplierProductController(ICustomerAttributeService customerAttributeService,
                                         IGenericAttributeRecordService genericAttributeService,
                                         ICustomerAttributeModelFactory customerAttributeModelFactory)
        {
            _customerAttributeService = customerAttributeService;
            _genericAttributeService = genericAttributeService;
            _customerAttributeModelFactory = customerAttributeModelFactory;
        }


        #endregion

		#region Http Methods

		[HttpGet("{id}")]
        public async Task<IActionResult> Get(int id)
        {
            CustomerAttribute customerAttribute = await _customerAttributeService.GetEntityByIdAsync(id);
            // A missing entity is an error only for a positive id. For an id of 0 or less, the
            // factory receives a null entity and still returns a model.
            if (customerAttribute == null && id > 0)
                return Error(ResponseCode.NotFound, "信息不存在或已删除");

            CustomerAttributeModel model = await _customerAttributeModelFactory.PrepareCustomerAttributeModelAsync(new CustomerAttributeModel(), customerAttribute);
            return Json(model);
        }

        [HttpPost]
        public async Task<IActionResult> Post([FromBody]CustomerAttributeModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Name))
                return Error(ResponseCode.NotFound, "属性名称不能为空");

            // A supplied key is rejected unless it contains "customer_". An empty key skips this
            // check and is generated after insert.
            if (!string.IsNullOrEmpty(model.Key) && !model.Key.Contains("customer_"))
                return Error(ResponseCode.InternalServerError, "Key必须以“customer_”开头命名");

            // The same list serves both duplicate checks and the display-order calculation. Name
            // and key comparisons are exact and case-sensitive.
            var customerAttributeList = (await _customerAttributeService.GetListAsync(false)).ToList();
            if (customerAttributeList.Find((CustomerAttribute ca) => ca.Name.Equals(model.Name)) != null)
                return Error(ResponseCode.InternalServerError, "属性名称已存在");

            if (!string.IsNullOrEmpty(model.Key) && customerAttributeList.Find((CustomerAttribute ca) => ca.Key.Equals(model.Key)) != null)
                return Error(ResponseCode.InternalServerError, "Key名称已存在");

            var customerAttribute = model.ToEntity<CustomerAttribute>();
            // The new attribute goes after the last item of the returned list. For example, if the
            // last item has DisplayOrder 5, the new one gets 6. An empty list gives 1.
            customerAttribute.DisplayOrder = (customerAttributeList.Count == 0 ? 1 : customerAttributeList.LastOrDefault().DisplayOrder + 1);

            // A placeholder key is written first because the generated key depends on the Id,
            // which exists only after the insert.
            if (string.IsNullOrEmpty(model.Key))
                customerAttribute.Key = "customer_"; //暂时将字段key写入，方便持久化后获取Id，再生成key值并更新

            await _customerAttributeService.InsertAsync(customerAttribute);

            // This is a second write: the placeholder key is replaced with one built from the new
            // Id. Supplied keys are stored as given and skip this step.
            if (string.IsNullOrEmpty(model.Key))
            { 
                customerAttribute.Key = EllevikCustomerDefaults.CustomerAttributeControlModelName(customerAttribute.Id);
                await _customerAttributeService.UpdateAsync(customerAttribute);
            }

            return Success();
        }

        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, [FromBody]CustomerAttributeModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Name))
                return Error(ResponseCode.NotFound, "属性名称不能为空");

            if (string.IsNullOrWhiteSpace(model.Key))
                return Error(ResponseCode.NotFound, "Key不能为空");

            var customerAttribute = await _customerAttributeService.GetEntityByIdAsync(id);
            if (customerAttribute == null)
                return Error(ResponseCode.NotFound, "属性信息不存在或已删除");

            // The key is captured before ToEntity overwrites the entity, so a rename can be
            // detected after the update.
            string original_key = customerAttribute.Key;
            
            var customerAttributeList = (await _customerAttributeService.GetListAsync(false)).ToList();
            var find = customerAttributeList.Find((CustomerAttribute ca) => ca.Name.Equals(model.Name));
            // A match on the record's own Id is allowed, so saving an attribute with its current
            // name or key is not treated as a duplicate.
            if (find != null && find.Id != customerAttribute.Id)
                return Error(ResponseCode.InternalServerError, "属性名称已存在");

            find = customerAttributeList.Find((CustomerAttribute ca) => ca.Key.Equals(model.Key));
            if (find != null && find.Id != customerAttribute.Id)
                return Error(ResponseCode.InternalServerError, "Key名称已存在");

            customerAttribute = model.ToEntity(customerAttribute);
            await _customerAttributeService.UpdateAsync(customerAttribute);

            // The new and old keys are passed in that order, under the "customer" group, so
            // existing generic attribute values follow the renamed key.
            if (!customerAttribute.Key.Equals(original_key))
                await _genericAttributeService.UpdateKeysAsync("customer", customerAttribute.Key, original_key);
            
            return Success();
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            var customerAttribute = await _customerAttributeService.GetEntityByIdAsync(id);
            if (customerAttribute == null)
                return Error(ResponseCode.NotFound, "属性信息不存在或已删除");

            await _customerAttributeService.DeleteAsync(customerAttribute);

            return Success();
        }
        #endregion

        #region ListViewModel Methods

        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "", int page = 1, int pageSize = int.MaxValue)
        {
            var model = new CustomerAttributePagedListModel()
            {
                Page = page,
                PageSize = pageSize
            };

            var customerAttributeList = await _customerAttributeService.GetListAsync(false);
            model = await _customerAttributeModelFactory.PrepareCustomerAttributePagedListModelAsync(model, customerAttributeList);

            return Json(model);
        }
       
        #endregion

        #region drag

        [HttpPost("drag")]
        public async Task<IActionResult> PostDrag([FromBody] System.Collections.Generic.IList<CustomerAttributeModel> models)
        {
            if (models == null || models.Count == 0)
                return Error(ResponseCode.NotFound, "信息不能为空");

            System.Collections.Generic.List<CustomerAttribute> customerAttributeList = new System.Collections.Generic.List<CustomerAttribute>();

            // Display orders are renumbered 1, 2, 3… following the order of the posted models. For
            // example, posting ids [7, 3] gives id 7 order 1 and id 3 order 2.
            int displayOrder = 1;
            foreach (var _m in models)
            {
                var entity = await _customerAttributeService.GetEntityByIdAsync(_m.Id);
                entity.DisplayOrder = displayOrder;
                displayOrder++;
                customerAttributeList.Add(entity);
            }

            // All reordered entities are saved in one batch call after the loop, not one at a
            // time.
            await _customerAttributeService.UpdateAsync(customerAttributeList);

            return Success();
        }
        #endregion
    }
}
