/*
 * Builds HTML fragments for the customer attributes. One method renders an input control for each
 * attribute, so the attributes can be entered or used as filters. The other renders each
 * attribute's stored value for one customer's detail view. Both methods load the attribute list
 * through the same service call. Both derive each attribute's key from
 * EllevikCustomerDefaults.CustomerAttributeControlModelName(attribute.Id), so the control name an
 * input is rendered with is the same key the detail view looks up in the stored generic
 * attributes.
 */
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ellevik.Api.Extensions;
using Ellevik.Api.Models.Common;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Orders;
using Ellevik.Services.Common;
using Ellevik.Services.Customers;

namespace Ellevik.Api.Factories.Customers
{
    public class CustomAttributeFactory : ICustomAttributeFactory
    {
        #region Fields

        /// <summary>
        /// Supplies the attribute definitions that decide which controls or detail rows are
        /// rendered and in what order.
        /// </summary>
        private readonly ICustomerAttributeService _customerAttributeService;
        private readonly ICustomerAttributeValueService _customerAttributeValueService;
        /// <summary>
        /// Reads the values stored for a customer, keyed by the attribute control names, for the
        /// detail view.
        /// </summary>
        private readonly IGenericAttributeRecordService _genericAttributeService;

        #endregion

        #region Ctor

        public CustomAttributeFactory(
            ICustomerAttributeService customerAttributeService,
            ICustomerAttributeValueService customerAttributeValueService,
            IGenericAttributeRecordService genericAttributeService)
        {
            _customerAttributeService = customerAttributeService;
            _customerAttributeValueService = customerAttributeValueService;
            _genericAttributeService = genericAttributeService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 获取自定义属性 Html.
        /// </summary>
        /// <param name="fromFilter">查询时筛选, 默认为 false.</param>
        /// <returns>返回自定义属性 Html.</returns>
        public virtual async Task<string> GetCustomAttributeHtmlAsync(bool fromFilter = false)
        {
            var builder = new StringBuilder();
            var customerAttributeList = await _customerAttributeService.GetListAsync(false);
            // All attribute values are loaded once and materialised as a List, so the
            // per-attribute FindAll below filters in memory instead of querying once per
            // attribute.
            var customerAttributeValueList = (await _customerAttributeValueService.GetListAsync()).ToList();
            foreach (var customerAttribute in customerAttributeList)
            {
                var controlType = customerAttribute.AttributeControlType;
                // Only the values whose AttributeId matches this attribute are kept, so a select
                // or radio control lists just its own options. The Select is deferred and runs
                // when the helper enumerates it.
                var attributeValueList = customerAttributeValueList
                    .FindAll(cav => cav.AttributeId == customerAttribute.Id)
                    .Select(m => new AttributeValueModel2
                    {
                        AttributeId = m.AttributeId,
                        Name = m.Name,
                        IsPreSelected = m.IsPreSelected,
                        DisplayOrder = m.DisplayOrder
                    });

                // A field is required only when the attribute is required and the HTML is not for
                // a filter. For example, a required attribute rendered with fromFilter true is
                // emitted as optional, so leaving it blank does not block a search.
                builder.Append(AttributeParserHelper.ParseCustomAttributes(controlType, EllevikCustomerDefaults.CustomerAttributeControlModelName(customerAttribute.Id), customerAttribute.Name, !fromFilter && customerAttribute.IsRequired, attributeValueList));
            }

            return builder.ToString();
        }

        /// <summary>
        /// 获取自定义属性Html.
        /// </summary>
        /// <param name="customerId">Customer Id.</param>
        /// <returns>返回包含自定义属性的HTML字符串.</returns>
        public virtual async Task<string> GetCustomAttributeForDetailAsync(int customerId)
        {
            var builder = new StringBuilder();
            var customerAttributeList = await _customerAttributeService.GetListAsync(false);
            // Values stored for the customer are looked up under the Customer key group, as a
            // dictionary from control name to value.
            var attributeValues = await _genericAttributeService.GetAttributeValuesAsync(customerId, nameof(Customer));

            foreach (var model in customerAttributeList)
            {
                var key = EllevikCustomerDefaults.CustomerAttributeControlModelName(model.Id);
                // An attribute the customer has no stored value for is still shown, with "-" as
                // its value, so every attribute gets a detail row.
                var val = attributeValues.ContainsKey(key) ? attributeValues[key] : "-";

                builder.Append(AttributeParserHelper.PrepareCustomAttributesForDetail(model.Name, val));
            }

            return builder.ToString();
        }
        #endregion
    }
}
