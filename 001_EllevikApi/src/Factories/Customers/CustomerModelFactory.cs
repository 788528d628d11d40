/*
 * Builds the view models for the customer screens from Customer entities and related records: the
 * edit form, the list page setup (column headers and dropdowns), paged list rows, a read-only
 * detail view, and rows for contacts and logs. The only state is the set of services and settings
 * injected through the constructor, so calls do not depend on each other or on their order.
 * Dynamic customer attributes are stored as generic attribute records tied to the customer id and
 * the entity name "Customer". They are merged in three ways: as raw values for the edit form, as
 * extra keyed entries in list rows, and as formatted name/value pairs in the detail view.
 * GetAttributeValueAsync turns a record that points at a predefined attribute value into that
 * value's localized name.
 */
using Ellevik.Api.Factories.Localization;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Attributes;
using Ellevik.Api.Models.Customers;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;

namespace Ellevik.Api.Factories.Customers
{
    /// <summary>
    /// Represents the customer model factory implementation
    /// </summary>
    public class CustomerModelFactory : ICustomerModelFactory
    {
        #region Fields

        private readonly ICustomerService _customerService;
        private readonly ICustomerAttributeService _customerAttributeService;
        private readonly ICustomerAttributeValueService _customerAttributeValueService;
        private readonly ICurrencyService _currencyService;
        private readonly IGenericAttributeRecordService _genericAttributeRecordService;
        private readonly IUserinfoService _userinfoService;
        private readonly IDeptService _deptService;
        private readonly IPictureService _pictureService;
        private readonly ILocalizationService _localizationService;
        private readonly CustomerSettings _customerSettings;
        private readonly IWorkContext _workContext;
        private readonly ILocalizedModelFactory _localizedModelFactory;

        #endregion

        #region Ctor

        public CustomerModelFactory(ICustomerService customerService,
            ICustomerAttributeService customerAttributeService,
            ICustomerAttributeValueService customerAttributeValueService,
            ICurrencyService currencyService,
            IGenericAttributeRecordService genericAttributeRecordService,
            IUserinfoService userinfoService,
            IDeptService deptService,
            IPictureService pictureService,
            ILocalizationService localizationService,
            CustomerSettings customerSettings,
            IWorkContext workContext,
            ILocalizedModelFactory localizedModelFactory)
        {
            _customerService = customerService;
            _customerAttributeService = customerAttributeService;
            _customerAttributeValueService = customerAttributeValueService;
            _currencyService = currencyService;
            _genericAttributeRecordService = genericAttributeRecordService;
            _userinfoService = userinfoService;
            _deptService = deptService;
            _pictureService = pictureService;
            _localizationService = localizationService;
            _customerSettings = customerSettings;
            _workContext = workContext;
            _localizedModelFactory = localizedModelFactory;
        }

        #endregion

        /// <summary>
        /// Prepare the customer model
        /// </summary>
        /// <param name="model">Customer model</param>
        /// <param name="customer">Customer</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the customer model
        /// </returns>
        public virtual async Task<CustomerModel> PrepareCustomerModelAsync(CustomerModel model, Customer customer)
        {
            // Stays null when no customer is passed. Only an existing customer gets a callback
            // that fills each language's name and description.
            Func<CustomerLocalizedModel, int, Task> localizedModelConfiguration = null;

            // fill in customer properties
            if (customer == null)
            {
                // Defaults for a new customer are written onto the model the caller passed in.
                // That same instance is returned.
                model.Active = true;
                model.Protected = true;
            }
            else
            {
                //prepare localized model
                localizedModelConfiguration =
                    async (customerLocalizedModel, languageId) =>
                    {
                        // Reads the customer's stored name for the language id given to the
                        // callback, so each language entry shows its own value.
                        customerLocalizedModel.CustomerName =
                            await _localizationService.GetLocalizedAsync(customer, x => x.CustomerName, languageId, false, false);
                        customerLocalizedModel.Description =
                            await _localizationService.GetLocalizedAsync(customer, x => x.Description, languageId, false, false);
                    };

                // Replaces the caller's model with a fresh mapping of the entity, so anything the
                // caller put in it is dropped for an existing customer. Callers must use the
                // returned object.
                model = customer.ToModel<CustomerModel>();

            }

            // Runs for both new and existing customers. For a new customer the configuration
            // passed here is null.
            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);

            // The customer may be null here. In that case every attribute is returned with an
            // empty value, ready for a blank form.
            model.Attributes = await PrepareAttributeModelAsync(customer);

            return model;
        }

        /// <summary>
        /// Prepare the customer list pre model
        /// </summary>
        /// <param name="preModel">Customer list pre model</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the customer list pre model
        /// </returns>
        public virtual async Task<CustomerListPreModel> PrepareCustomerListPreModelAsync(CustomerListPreModel preModel)
        {
            // The current user scopes the owner dropdown built further down.
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();

            var tableOptions = new List<TableOptionsModel>();
            var customerAttributeList = await _customerAttributeService.GetListAsync(true);

            // Columns come out in a fixed order: optional number, name, one column per attribute,
            // protected, active, owner name and updated time. Each Field must match a key that
            // PrepareCustomerPagedListModelAsync puts in its row dictionaries, or the column shows
            // no data.
            if (_customerSettings.CustomerNoEnabled)
            tableOptions.Add(new TableOptionsModel {Field = "customerNo", Header = await _localizationService.GetResourceAsync("customers.customer.fields.customerNo"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "customerName", Header = await _localizationService.GetResourceAsync("customers.customer.fields.customerName"), FieldType = "text" });
            foreach (var customerAttribute in customerAttributeList)
            {
                // The attribute's Key is the column field, matching the record keys added to each
                // row. FieldType is the lowercased enum name, so IntegerTextBox becomes
                // "integertextbox".
                tableOptions.Add(new TableOptionsModel { Field = customerAttribute.Key, Header = await _localizationService.GetLocalizedAsync(customerAttribute, x => x.Name), FieldType = customerAttribute.AttributeControlType.ToString().ToLower() });
            }
            tableOptions.Add(new TableOptionsModel { Field = "protected", Header = await _localizationService.GetResourceAsync("customers.customer.fields.protected"), FieldType = "boole" });
            tableOptions.Add(new TableOptionsModel { Field = "active", Header = await _localizationService.GetResourceAsync("customers.customer.fields.active"), FieldType = "boole" });
            tableOptions.Add(new TableOptionsModel { Field = "realname", Header = await _localizationService.GetResourceAsync("customers.customer.fields.realname"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel { Field = "updatedTime", Header = await _localizationService.GetResourceAsync("common.updatedTime"), FieldType = "datetime" });
            preModel.HeaderData = tableOptions;

            // Both dropdowns are looked up by a fixed attribute key string instead of an id.
            preModel.CustomerSourceList = await _customerAttributeValueService.GetSelectListAsync("customer_attribute_source");
            preModel.CustomerAllocationTypeList = await _customerAttributeValueService.GetSelectListAsync("customer_attribute_allocation_type");
            ///// 2:平台  0:所有  1:个人  3:离职
            if (preModel.CustomerStatusId == 2 || preModel.CustomerStatusId == 0)
            {
                // The flag is false for status 2 and true for status 0. For any other status,
                // UserinfoList is left as the caller set it.
                preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(currentUserinfo, preModel.CustomerStatusId != 2);
            }

            // The sort options do not depend on the request, so they are fetched every time.
            preModel.SortTypeList = await _customerService.GetSortTypeSelectListAsync();

            return preModel;
        }

        /// <summary>
        /// Prepare paged customer list model
        /// </summary>
        /// <param name="model">Customer list model</param>
        /// <param name="customerPagedList">Customer list</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the customer list model
        /// </returns>
        public virtual async Task<CustomerPagedListModel> PrepareCustomerPagedListModelAsync(CustomerPagedListModel model, IPagedList<Customer> customerPagedList)
        {
            //prepare list model
            model.DataSource = await customerPagedList.SelectAwait(async customer =>
            {
                //fill in model values from the entity
                var dic = new Dictionary<string, object>()
                {
                    ["gid"] = customer.Gid.ToString("N"),
                    ["customerNo"] = customer.CustomerNo,
                    ["customerName"] = await _localizationService.GetLocalizedAsync(customer, x => x.CustomerName),
                    ["realname"] = (await _userinfoService.GetUserinfoByIdAsync(customer.UserinfoId))?.Realname,
                    ["protected"] = customer.Protected,
                    ["active"] = customer.Active,
                    ["updatedTime"] = customer.ModifiedUtc.ToLocalTime(),
                };

                // Runs one attribute query per customer, in addition to the owner lookup above, so
                // the cost grows with the page size.
                var records = await _genericAttributeRecordService.GetAttributesForEntityAsync(customer.Id, "Customer");
                foreach (var record in records)
                {
                    // Dictionary.Add throws ArgumentException when a record's key repeats for the
                    // customer or equals a built-in key such as "active" or "gid".
                    dic.Add(record.Key, await GetAttributeValueAsync(record));
                }

                // Each row is a flat dictionary, so fixed fields and attribute values sit side by
                // side under their keys.
                return dic;
            }).ToListAsync();
            // Called with the same paged list that supplied the rows, so the paging data matches
            // the rows returned.
            model.LoadPagedList(customerPagedList);
            return model;
        }

        /// <summary>
        /// Prepare the customer detail model
        /// </summary>
        /// <param name="model">Customer detail model</param>
        /// <param name="customer">Customer</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the customer detail model
        /// </returns>
        public virtual async Task<CustomerDetailModel> PrepareCustomerDetailModelAsync(CustomerDetailModel model, Customer customer)
        {
            // The currency code comes from the system default currency, not from anything stored
            // on the customer.
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

            // As in PrepareCustomerModelAsync, the incoming model is discarded and replaced by a
            // new mapping. The customer must not be null here.
            model = customer.ToModel<CustomerDetailModel>();
            // The "N" format gives 32 hex digits without hyphens, the same form used for "gid" in
            // the list rows.
            model.Gid = customer.Gid.ToString("N");
            model.CustomerName = await _localizationService.GetLocalizedAsync(customer, x => x.CustomerName);
            model.Realname = (await _userinfoService.GetUserinfoByIdAsync(customer.UserinfoId))?.Realname;
            model.CurrencyCode = defaultCurrency.CurrencyCode;
            // ToLocalTime converts using the server's local time zone, not the viewer's.
            model.UpdatedTime = customer.ModifiedUtc.ToLocalTime();
            model.CreatedTime = customer.CreatedUtc.ToLocalTime();
            model.Description = (await _localizationService.GetLocalizedAsync(customer, x => x.Description)).ToPlaceHolderString("-");
            // Unlike the edit form, this list holds only attributes that have a stored value,
            // already formatted for display.
            model.CustomerAttributes = await PrepareCustomerAttributesAsync(customer);
            return model;
        }

        /// <summary>
        /// Contact rows need no lookups, so a plain synchronous projection is enough before the
        /// list is materialized.
        /// </summary>
        public virtual async Task<CustomerContactsPagedListModel> PrepareCustomerContactsPagedListModelAsync(CustomerContactsPagedListModel model, IPagedList<CustomerContacts> customerContactsPagedList)
        {
            //prepare list model
            model.DataSource = await customerContactsPagedList.Select(customerContacts =>
            {
                //fill in model values from the entity
                return new Dictionary<string, object>()
                {
                    ["gid"] = customerContacts.Gid.ToString("N"),
                    ["customerContactsName"] = customerContacts.CustomerContactsName,
                    ["gender"] = customerContacts.Gender,
                    ["deptName"] = customerContacts.DeptName,
                    ["job"] = customerContacts.Job,
                    ["tel"] = customerContacts.Tel,
                    ["mobile"] = customerContacts.Mobile,
                    ["email"] = customerContacts.Email,
                    ["qq"] = customerContacts.QQ,
                    ["weixin"] = customerContacts.Weixin,
                    ["active"] = customerContacts.Active,
                };
            })
            .ToListAsync();

            model.LoadPagedList(customerContactsPagedList);
            return model;
        }

        /// <summary>
        /// Each log row does its own user lookup. If the user no longer exists, "realname" is null.
        /// </summary>
        public virtual async Task<CustomerLogPagedListModel> PrepareCustomerLogPagedListModelAsync(CustomerLogPagedListModel model, IPagedList<CustomerLog> customerLogPagedList)
        {
            //prepare list model
            model.DataSource = await customerLogPagedList.SelectAwait(async customerLog =>
            {
                //fill in model values from the entity
                return new Dictionary<string, object>()
                {
                    ["id"] = customerLog.Id,
                    ["logType"] = customerLog.LogType,
                    ["comment"] = customerLog.Comment,
                    ["realname"] = (await _userinfoService.GetUserinfoByIdAsync(customerLog.UserinfoId))?.Realname,
                    ["createdTime"] = customerLog.CreatedUtc.ToLocalTime(),
                };
            }).ToListAsync();

            // Paging data comes from the same log list that supplied the rows.
            model.LoadPagedList(customerLogPagedList);
            return model;
        }

        #region Utilities

        /// <summary>
        /// Prepare available customer attributes
        /// </summary>
        /// <param name="customer">Customer</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the list of the customer Attribute models
        /// </returns>
        private async Task<IList<AttributeModel>> PrepareAttributeModelAsync(Customer customer)
        {
            // Fetched with false, the same argument PrepareCustomerAttributesAsync uses. The list
            // page header uses true.
            var customerAttributes = await _customerAttributeService.GetListAsync(false);

            var genericAttributes = new Dictionary<string, string>();
            // Without a customer the dictionary stays empty, so every attribute's Value below
            // becomes "".
            if (customer != null)
            {
                genericAttributes = await _genericAttributeRecordService.GetAttributeValuesAsync(customer.Id, "Customer");
            }
            // Each attribute also loads its own selectable values by id, so dropdown attributes
            // arrive with their options. This is one query per attribute.
            var result = await customerAttributes.SelectAwait(async attribute =>
            {
                return new AttributeModel
                {
                    Name = await _localizationService.GetLocalizedAsync(attribute, x => x.Name),
                    Key = attribute.Key,
                    Value = genericAttributes.ContainsKey(attribute.Key) ? genericAttributes[attribute.Key] : "",
                    IsRequired = attribute.IsRequired,
                    ControlType = attribute.AttributeControlType.ToString(),
                    Values = await _customerAttributeValueService.GetSelectListAsync(attribute.Id),
                };
            }).ToListAsync();
            return result;
        }

        /// <summary>
        /// Builds the detail view's attribute list in the order the attributes are returned.
        /// Attributes with no stored record are skipped, not shown as blank.
        /// </summary>
        private async Task<IList<PageDetailModel>> PrepareCustomerAttributesAsync(Customer customer)
        {
            var cas = await _customerAttributeService.GetListAsync(false);
            var records =  (await _genericAttributeRecordService.GetAttributesForEntityAsync(customer.Id, "Customer"))
                    .ToList();
            var list = new List<PageDetailModel>();
            foreach (var ca in cas)
            {
                // String.Equals is ordinal and case-sensitive, and Find returns the first match,
                // so any later record with the same key is ignored.
                var record = records.Find(r => r.Key.Equals(ca.Key));
                if(record != null)
                {
                    // Integer text boxes go through GetAttributeValueAsync, so linked values show
                    // their localized name. Dates that parse are reformatted and dates that fail
                    // to parse become "". File values are read as a picture id, so int.Parse
                    // throws FormatException on non-numeric text. Any other control type shows the
                    // stored text unchanged.
                    var value = ca.AttributeControlType switch
                    {
                        AttributeControlType.IntegerTextBox => await GetAttributeValueAsync(record),
                        AttributeControlType.DateTimeBoole => DateTime.TryParse(record.Value, out DateTime _) ?
                             DateTime.Parse(record.Value).ToString("yyyy/MM/dd") : "",
                        AttributeControlType.File => await _pictureService.GetPicUrlAsync(int.Parse(record.Value)),
                        _ => record.Value,
                    };
                    // The "/" in the date format above is replaced by the current culture's date
                    // separator. FieldType is lowercased the same way as the list headers.
                    list.Add(new PageDetailModel { Name = await _localizationService.GetLocalizedAsync(ca, x => x.Name), Value = value, FieldType = ca.AttributeControlType.ToString().ToLower() });
                }
            }
            return list;
        }

        /// <summary>
        /// Get customer attribute value
        /// </summary>
        /// <param name="record">generic attribute record</param>
        /// <returns>
        /// A task that represents the asynchronous operation
        /// The task result contains the formatted attribute value
        /// </returns>
        private async Task<string> GetAttributeValueAsync(GenericAttributeRecord record)
        {
            // A missing record yields "" instead of throwing, which lets callers pass lookup
            // results straight in.
            if (record == null)
                return "";
            // An AttributeValueId of 0 marks free text. For example, a record with Value "42" and
            // id 0 returns "42".
            if (record.AttributeValueId == 0)
                return record.Value;
            var attributeValue =
                    await _customerAttributeValueService.GetEntityByIdAsync(record
                        .AttributeValueId);
            // If the linked value entity is gone, the stored text is the fallback. Otherwise the
            // value's localized name replaces the stored text, so a record with id 5 shows the
            // name of value 5 in the current language.
            return attributeValue == null
                        ? record.Value
                : await _localizationService.GetLocalizedAsync(attributeValue, x => x.Name);
        }

        #endregion
    }
}
