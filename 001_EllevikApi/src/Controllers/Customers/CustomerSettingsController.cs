/*
 * Exposes HTTP endpoints under api/customers/customer/settings for two areas: the customer
 * settings object, and the customer attribute definitions with their selectable values. The
 * settings endpoints read and write through the setting service. The attribute endpoints list,
 * load, create, update and delete attribute rows through the attribute service and add or remove
 * value rows through the value service. When an attribute's key changes, the generic attribute
 * record service is told to rename stored records from the old key to the new one, so saved
 * customer data stays linked to the definition. Responses are JSON or the base class's
 * Success/Error results.
 */
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Configuration;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Utility;
using Ellevik.Services.Common;
using Ellevik.Services.Configuration;
using Ellevik.Services.Customers;
using Ellevik.Services.Security;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Customers
{
    [Route("api/customers/customer/settings")]
    public class CustomerSettingsController : BaseSystemConfigController
    {
        #region Ctor
        /// <summary>
        /// Injected services, assigned once in the constructor and only read afterwards; the
        /// generic attribute service is used solely to rename keys after an attribute's key
        /// changes.
        /// </summary>
        private readonly ICustomerAttributeService _customerAttributeService;
        private readonly ICustomerAttributeValueService _customerAttributeValueService;
        private readonly IGenericAttributeRecordService _genericAttributeService;
        private readonly ISettingService _settingService;

        public CustomerSettingsController(ICustomerAttributeService customerAttributeService,
          ICustomerAttributeValueService customerAttributeValueService, 
          IGenericAttributeRecordService genericAttributeService, 
          ISettingService settingService)
        {
            this._customerAttributeService = customerAttributeService;
            this._customerAttributeValueService = customerAttributeValueService;
            this._genericAttributeService = genericAttributeService;
            this._settingService = settingService;
        }
        #endregion
        #region 设置项
        [HttpGet]
        public async Task<IActionResult> Get()
        {
            // Loads the stored settings and maps them to the API model with ToSettingsModel, so
            // the client receives the model shape rather than the domain settings type.
            var model = (await _settingService.LoadSettingAsync<CustomerSettings>()).ToSettingsModel<CustomerSettingsModel>();
            return Json(model);
        }
        [HttpPost]
        public async Task<IActionResult> Post([FromBody]CustomerSettingsModel model)
        {
            // Loads the current settings first so the posted model is mapped onto that existing
            // instance instead of a new object.
            var customerSettings = await _settingService.LoadSettingAsync<CustomerSettings>();
            customerSettings = model.ToSettings<CustomerSettings, CustomerSettingsModel>(customerSettings);
            await _settingService.SaveSettingAsync<CustomerSettings>(customerSettings);

            return Success();
        }
        #endregion
        #region 属性配制
        [HttpGet("GetAttributeList")]
        public async Task<IActionResult> GetAttributeList()
        {
            // Wraps the rows in an object with a data property; the two flags are sent as
            // BoolToHtml output built from the two icon class strings rather than as booleans, and
            // the control type is sent as its description text.
            var model = new { data = (await this._customerAttributeService.GetListAsync(false)).Select(m =>
                {
                    return new
                    {
                        Id = m.Id,
                        Name = m.Name,
                        Key = m.Key,
                        IsRequired = m.IsRequired.BoolToHtml("fa fa-toggle-on", "fa fa-toggle-off"),
                        ListDisplay = m.ListDisplay.BoolToHtml("fa fa-toggle-on", "fa fa-toggle-off"),
                        AttributeControlType = m.AttributeControlType.GetDescription(),
                        DisplayOrder = m.DisplayOrder
                    };
                }) };

            return Json(model);
        }

        [HttpGet("GetAttribute")]
        public async Task<IActionResult> GetAttribute(int id)
        {
            var entity = await this._customerAttributeService.GetEntityByIdAsync(id);
            // An unknown id, including 0 for a new attribute, returns a form skeleton with control
            // type 20 and the full control type list instead of an error.
            if (entity == null)
            {
                var newModel = new
                {
                    AttributeControlType = 20,
                    AttributeControlTypeList = EnumUti.GetDictionaryList(typeof(AttributeControlType))
                };

                return Json(newModel);
            }
            // Values are fetched by the attribute's Id and returned with both the raw
            // IsPreSelected flag and its BoolToHtml form, so the client can edit one and display
            // the other.
            var attributeValues = await _customerAttributeValueService.GetListAsync(entity.Id);
            var model = new
            {
                Id = entity.Id,
                Name = entity.Name,
                Key = entity.Key,
                AttributeControlType = entity.AttributeControlTypeId,
                IsRequired = entity.IsRequired,
                ListDisplay = entity.ListDisplay,
                DisplayOrder = entity.DisplayOrder,

                AttributeControlTypeList = EnumUti.GetDictionaryList(typeof(AttributeControlType)),
                AttributeValueList = attributeValues.Select(m =>
                {
                    return new
                    {
                        Id = m.Id,
                        Name = m.Name,
                        IsPreSelected = m.IsPreSelected,
                        IsPreSelectedString = m.IsPreSelected.BoolToHtml("fa fa-toggle-on", "fa fa-toggle-off"),
                        DisplayOrder = m.DisplayOrder
                    };
                })
            };

            return Json(model);
        }

        [HttpPost("PostAttribute")]
        public async Task<IActionResult> PostAttribute(CustomerAttributeModel model)
        {
            // A key supplied by the caller must start with "customer_", compared ordinally and
            // case-sensitively, so "Customer_age" is rejected; an empty key skips this check and
            // is generated below.
            if (!string.IsNullOrEmpty(model.Key))
            {
                if (!model.Key.StartsWith("customer_", StringComparison.Ordinal))
                {
                    return Error(ResponseCode.InternalServerError, "Key必须以“customer_”开头命名");
                }                
            }
            CustomerAttribute customerAttribute;
            // Id 0 means create, any other value means update an existing row.
            if (model.Id == 0)
            {
                customerAttribute = model.ToEntity<CustomerAttribute>();
                await this._customerAttributeService.InsertAsync(customerAttribute);

                // The generated key is built from the Id, so it is set only after InsertAsync has
                // run and then saved with a second UpdateAsync.
                if (string.IsNullOrEmpty(customerAttribute.Key))
                {
                    customerAttribute.Key = EllevikCustomerDefaults.CustomerAttributeControlModelName(customerAttribute.Id);
                    await this._customerAttributeService.UpdateAsync(customerAttribute);
                }
            }
            else
            {
                customerAttribute = await this._customerAttributeService.GetEntityByIdAsync(model.Id);
                // The key is captured before mapping because ToEntity overwrites it with the
                // posted value.
                var original_key = customerAttribute.Key;
                customerAttribute = model.ToEntity<CustomerAttribute, CustomerAttributeModel>(customerAttribute);

                // Clearing the key on edit falls back to the same Id-based generated name used on
                // insert.
                if (string.IsNullOrEmpty(customerAttribute.Key))
                {
                    customerAttribute.Key = EllevikCustomerDefaults.CustomerAttributeControlModelName(customerAttribute.Id);
                }
                await this._customerAttributeService.UpdateAsync(customerAttribute);

                // Compares the saved key with the captured one; for example, renaming customer_a
                // to customer_b calls UpdateKeysAsync("customer", "customer_b", "customer_a").
                if (!customerAttribute.Key.Equals(original_key))
                {
                    await this._genericAttributeService.UpdateKeysAsync("customer", customerAttribute.Key, original_key);
                }
            }
            return Success();
        }

        [HttpGet("DeleteAttribute")]
        public async Task<IActionResult> DeleteAttribute(int id)
        {
            // Deletion is done through a GET request with the id in the query string; an unknown
            // id returns NotFound.
            var model = await this._customerAttributeService.GetEntityByIdAsync(id);
            if (model == null)
            {
                return Error(ResponseCode.NotFound, "信息不能为空");
            }
            await this._customerAttributeService.DeleteAsync(model);

            return Success();
        }

        [HttpGet("AddAttributeValue")]
        public async Task<IActionResult> AddAttributeValue(int customerAttributeId, string name, bool isPreSelected, int displayOrder)
        {
            // The parent attribute must exist before a value is added, so values cannot point at a
            // missing attribute id.
            var attribute = await this._customerAttributeService.GetEntityByIdAsync(customerAttributeId);
            if (attribute == null)
            {
                return Error(ResponseCode.NotFound, "信息不能为空");
            }
            // All value fields come straight from query parameters; the name, flag and order are
            // stored as given without further checks.
            var entity = new CustomerAttributeValue()
            {
                AttributeId = customerAttributeId,
                Name = name,
                IsPreSelected = isPreSelected,
                DisplayOrder = displayOrder
            };

            await this._customerAttributeValueService.InsertAsync(entity);
            return Success();
        }

        [HttpGet("DeleteAttributeValue")]
        public async Task<IActionResult> DeleteAttributeValue(int customerAttributeValueId)
        {
            // An unknown value id returns NotFound; otherwise the single value row is deleted and
            // its attribute is left unchanged.
            var entity = await this._customerAttributeValueService.GetEntityByIdAsync(customerAttributeValueId);
            if (entity == null)
            {
                return Error(ResponseCode.NotFound, "信息不能为空");
            }

            await this._customerAttributeValueService.DeleteAsync(entity);
            return Success();
        }
        #endregion
    }
}
