/*
 * Builds the API view models for suppliers. These cover edit forms with localized fields and
 * attribute inputs, list column headers, paged list rows, a detail snapshot with contacts, contact
 * rows, an Excel export of a supplier's products, and a formatted latest offer price. Attribute
 * definitions come from the supplier attribute service. Each supplier's values are generic
 * attribute records stored under entity name "Supplier", and several methods join the two by the
 * attribute Key. GetAttributeValueAsync turns a stored record into display text and is shared by
 * the detail and list paths. The class keeps no state of its own beyond the injected read-only
 * services and settings.
 */
using Ellevik.Api.Factories.Localization;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Attributes;
using Ellevik.Api.Models.Suppliers;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Customers;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Suppliers
{
    public partial class SupplierModelFactory : ISupplierModelFactory
    {
        #region Fields

        private readonly IProductCategoryService _productCategoryService;
        private readonly ICurrencyService _currencyService;
        private readonly ISupplierAttributeService _supplierAttributeService;
        private readonly ISupplierAttributeValueService _supplierAttributeValueService;
        private readonly IGenericAttributeRecordService _genericAttributeRecordService;
        private readonly IProductService _productService;
        private readonly ISupplierProductService _supplierProductService;
        private readonly ISupplierProductPriceService _supplierProductPriceService;
        private readonly ISupplierContactsService _supplierContactsService;
        private readonly ISupplierQuotationService _supplierQuotationService;
        private readonly IUserinfoService _userinfoService;
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Only SupplierNoEnabled is read here, to decide whether the list header gets a supplier
        /// number column.
        /// </summary>
        private readonly SupplierSettings _supplierSettings;
        private readonly ILocalizedModelFactory _localizedModelFactory;

        #endregion Fields

        #region Ctor

        /// <summary>
        /// Dependencies are stored unchanged, and the constructor does no other work.
        /// </summary>
        public SupplierModelFactory(IProductCategoryService productCategoryService,
            ICurrencyService currencyService,
            ISupplierAttributeService supplierAttributeService,
            ISupplierAttributeValueService supplierAttributeValueService,
            IGenericAttributeRecordService genericAttributeRecordService,
            IProductService productService,
            ISupplierProductService supplierProductService,
            ISupplierProductPriceService supplierProductPriceService,
            ISupplierContactsService supplierContactsService,
            ISupplierQuotationService supplierQuotationService,
            IUserinfoService userinfoService,
            ILocalizationService localizationService,
            SupplierSettings supplierSettings,
            ILocalizedModelFactory localizedModelFactory)
        {
            _productCategoryService = productCategoryService;
            _currencyService = currencyService;
            _supplierAttributeService = supplierAttributeService;
            _supplierAttributeValueService = supplierAttributeValueService;
            _genericAttributeRecordService = genericAttributeRecordService;
            _productService = productService;
            _supplierProductService = supplierProductService;
            _supplierProductPriceService = supplierProductPriceService;
            _supplierContactsService = supplierContactsService;
            _supplierQuotationService = supplierQuotationService;
            _userinfoService = userinfoService;
            _localizationService = localizationService;
            _supplierSettings = supplierSettings;
            _localizedModelFactory = localizedModelFactory;
        }

        #endregion Ctor

        #region Utilities


        /// <summary>
        /// Prepare supplier attribute models
        /// </summary>
        /// <param name="supplier"></param>
        /// <returns></returns>
        private async Task<IList<AttributeModel>> PrepareAttributeModelAsync(Supplier supplier)
        {
            //get supplier attributes
            var supplierAttributes = await _supplierAttributeService.GetListAsync(false);

            // Starts empty so that a new supplier (null) still receives every attribute with its
            // options, each with Value "".
            var genericAttributes = new Dictionary<string, string>();

            if (supplier != null)
            {
                //get supplier generic attributes
                genericAttributes = await _genericAttributeRecordService.GetAttributeValuesAsync(supplier.Id, "Supplier");
            }

            // Attributes are projected one at a time in list order, and each one fetches its
            // localized name and its option list. For example, attribute keys {"grade","region"}
            // with stored records {"grade":"12"} give Values "12" and "".
            return await supplierAttributes.SelectAwait(async attribute =>
            {
                //fill in model values from the entity
                var attributeModel = new AttributeModel
                {
                    Name = await _localizationService.GetLocalizedAsync(attribute, x => x.Name),
                    Key = attribute.Key,
                    Value = genericAttributes.ContainsKey(attribute.Key) ? genericAttributes[attribute.Key] : "",
                    IsRequired = attribute.IsRequired,
                    ControlType = attribute.AttributeControlType.ToString(),
                    Values = await PrepareAttributeValueAsync(attribute.Id)
                };

                return attributeModel;
            }).ToListAsync();
        }

        /// <summary>
        /// Prepare supplier attribute value list
        /// </summary>
        /// <param name="attributeId"></param>
        /// <returns></returns>
        private async Task<IEnumerable<SelectListItem>> PrepareAttributeValueAsync(int attributeId)
        {
            // Each option of the attribute becomes a SelectListItem. Its Value is the option Id as
            // text and Selected comes from IsPreSelected, so the client sees the defaults. An
            // attribute with no options yields an empty list.
            return await (await _supplierAttributeValueService.GetListAsync(attributeId)).SelectAwait(async sav =>
            {
                var supplierAttributeValueModel = new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedAsync(sav, x => x.Name),
                    Value = sav.Id.ToString(),
                    Selected = sav.IsPreSelected
                };

                return supplierAttributeValueModel;
            }).ToListAsync();
        }

        /// <summary>
        /// Prepare supplier attribute list
        /// </summary>
        /// <param name="supplier"></param>
        /// <returns></returns>
        private async Task<IList<PageDetailModel>> PrepareSupplierAttributesAsync(Supplier supplier)
        {
            //get supplier attributes
            var supplierAttributes = await _supplierAttributeService.GetListAsync(false);
            //get supplier generic attributes
            var recordsList = await _genericAttributeRecordService.GetAttributesForEntityAsync(supplier.Id, "Supplier");
            // Materialized once so that Find can search it for each attribute.
            var records = recordsList.ToList();

            var attributes = new List<PageDetailModel>();
            // Output follows the attribute definition order, not the record order. An attribute
            // with no stored record for this supplier is left out, unlike the edit model, which
            // lists every attribute.
            foreach (var item in supplierAttributes)
            {
                // string.Equals is an ordinal, case-sensitive match. If several records share a
                // key, only the first is used.
                var record = records.Find(r => r.Key.Equals(item.Key));
                if (record != null)
                {
                    // DropdownList records store an option id, which is resolved to its localized
                    // name. Dates are reformatted as yyyy/MM/dd, and a stored value that does not
                    // parse shows as "". Any other control type shows the raw stored text.
                    var val = item.AttributeControlType switch
                    {
                        AttributeControlType.DropdownList => await GetAttributeValueAsync(record),
                        AttributeControlType.DateSelect => DateTime.TryParse(record.Value, out var datetimes) ? DateTime.Parse(record.Value).ToString("yyyy/MM/dd") : "",
                        _ => record.Value,
                    };
                    // FieldType is the lower-cased enum name, for example "dropdownlist" or
                    // "dateselect".
                    attributes.Add(new PageDetailModel() { Name = item.Name, Value = val, FieldType = item.AttributeControlType.ToString().ToLower() });
                }
            }
            return attributes;
        }

        /// <summary>
        /// Get attribute value
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private async Task<string> GetAttributeValueAsync(GenericAttributeRecord record)
        {
            // A null record yields an empty string rather than throwing.
            if (record is null)
            {
                return "";
            }
            // An AttributeValueId of 0 is treated as having no linked option, so the raw stored
            // Value is returned as is.
            if (record.AttributeValueId == 0)
            {
                return record.Value;
            }
            // Looks up the linked option by id so its localized name can be shown instead of the
            // stored id.
            var val = await _supplierAttributeValueService.GetEntityByIdAsync(record.AttributeValueId);

            // If the linked option no longer exists, the stored raw Value is shown instead;
            // otherwise the option's localized name is returned.
            return val is null ? record.Value : await _localizationService.GetLocalizedAsync(val, x => x.Name);
        }

        /// <summary>
        /// Prepare supplier  contact list for snapshot
        /// </summary>
        /// <param name="model"></param>
        /// <param name="supplier"></param>
        /// <returns></returns>
        private async Task PrepareSupplierContactListAsync(SupplierDetailModel model, Supplier supplier)
        {
            // Fetches the supplier's contacts as a single page (index 0, size int.MaxValue) so
            // none are cut off.
            var supplierContactList = (await _supplierContactsService.GetPagedListAsync(supplier.Id, 0, int.MaxValue, false)).ToList();
            // The anonymous projection limits the snapshot to these display fields. Active goes
            // through BoolToHtml here, whereas the contacts paged list sends the raw bool.
            model.SupplierContactList = supplierContactList.Select(m => new
            {
                m.Gid,
                m.SupplierContactsName,
                m.Gender,
                m.DeptName,
                m.Job,
                m.Tel,
                m.Mobile,
                m.Email,
                m.QQ,
                m.Weixin,
                Active = m.Active.BoolToHtml("", "")
            });
        }
        #endregion Utilities

        #region Methods

        /// <summary>
        /// Prepare supplier model
        /// </summary>
        /// <param name="model"></param>
        /// <param name="supplier"></param>
        /// <returns></returns>
        public virtual async Task<SupplierModel> PrepareSupplierModelAsync(SupplierModel model, Supplier supplier)
        {
            // Stays null for a new supplier and is passed as null to PrepareLocalizedModelsAsync.
            Func<SupplierLocalizedModel, int, Task> localizedModelConfiguration = null;

            // A null supplier means a create form: the caller's model is kept and only Active is
            // defaulted to true.
            if (supplier is null)
            {
                //set default values for the new model
                model.Active = true;
            }
            else
            {
                //define localized model configuration action
                localizedModelConfiguration = async (locale, languageId) =>
                {
                    // Each locale entry is filled from the supplier's stored value for that
                    // specific languageId.
                    locale.SupplierName = await _localizationService.GetLocalizedAsync(supplier, entity => entity.SupplierName, languageId, false, false);
                    locale.Description = await _localizationService.GetLocalizedAsync(supplier, entity => entity.Description, languageId, false, false);
                };

                //prepare nested search model
                model = supplier.ToModel<SupplierModel>();
            }
            // Runs after the branch so that Locales lands on whichever model instance is returned.
            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);

            // The supplier is passed even when null, and PrepareAttributeModelAsync then leaves
            // every attribute value empty.
            model.Attributes = await PrepareAttributeModelAsync(supplier);

            return model;
        }

        /// <summary>
        /// Prepare supplier list pre model
        /// </summary>
        /// <param name="supplierListPreModel"></param>
        /// <returns></returns>
        public virtual async Task<SupplierListPreModel> PrepareSupplierListPreModelAsync(SupplierListPreModel supplierListPreModel)
        {
            // The column order is fixed: optional supplier number, then name, one column per
            // attribute, active and updated time. Each Field matches a row key built by
            // PrepareSupplierPagedListModelAsync.
            var tableOptions = new List<TableOptionsModel>();
            var supplierAttributeList = await _supplierAttributeService.GetListAsync(true);

            // The supplierNo column is added only when the setting is on, although paged rows
            // always carry a supplierNo value.
            if (_supplierSettings.SupplierNoEnabled)
                tableOptions.Add(new TableOptionsModel { Field = "supplierNo", Header = await _localizationService.GetResourceAsync("suppliers.supplier.fields.supplierNo"), FieldType = "text" });

            tableOptions.Add(new TableOptionsModel { Field = "supplierName", Header = await _localizationService.GetResourceAsync("suppliers.supplier.fields.supplierName"), FieldType = "text" });

            // The FieldType is the lower-cased control type name, so the client can choose a
            // renderer for each attribute column.
            foreach (var supplierAttribute in supplierAttributeList)
                tableOptions.Add(new TableOptionsModel { Field = supplierAttribute.Key, Header = await _localizationService.GetLocalizedAsync(supplierAttribute, x => x.Name), FieldType = supplierAttribute.AttributeControlType.ToString().ToLower() });

            // The header text comes from a customer resource key, and FieldType is the literal
            // "boole".
            tableOptions.Add(new TableOptionsModel { Field = "active", Header = await _localizationService.GetResourceAsync("customers.customer.fields.active"), FieldType = "boole" });

            tableOptions.Add(new TableOptionsModel { Field = "updatedTime", Header = await _localizationService.GetResourceAsync("common.updatedTime"), FieldType = "datetime" });

            supplierListPreModel.HeaderData = tableOptions;

            return supplierListPreModel;
        }

        /// <summary>
        /// Prepare supplier pageed list model
        /// </summary>
        /// <param name="model"></param>
        /// <param name="supplierPagedList"></param>
        /// <returns></returns>
        public virtual async Task<SupplierPagedListModel> PrepareSupplierPagedListModelAsync(SupplierPagedListModel model, IPagedList<Supplier> supplierPagedList)
        {
            // Each supplier becomes one row dictionary, processed one after another. Each row
            // costs one localization call and one attribute query, plus one option lookup per
            // record that links an option.
            model.DataSource = await supplierPagedList.SelectAwait(async supplier =>
            {
                // Gid uses format "N" (32 hex digits, no hyphens), and updatedTime converts
                // ModifiedUtc to the server's local time.
                var dic = new Dictionary<string, object>
                    {
                    { "gid", supplier.Gid.ToString("N") },
                    { "supplierNo", supplier.SupplierNo },
                    { "supplierName", await _localizationService.GetLocalizedAsync(supplier, x => x.SupplierName) },
                    { "active", supplier.Active },
                    { "updatedTime", supplier.ModifiedUtc.ToLocalTime() }
                    };
                // Fetches this supplier's stored attribute records; each record's Key becomes an
                // extra column of the row.
                var attributes = await _genericAttributeRecordService.GetAttributesForEntityAsync(supplier.Id, "Supplier");
                // Dictionary.Add throws ArgumentException if a record Key equals one of the fixed
                // keys above or repeats among this supplier's records.
                foreach (var item in attributes)
                {
                    dic.Add(item.Key, await GetAttributeValueAsync(item));
                }
                return dic;
            }).ToListAsync();
            // Paging metadata is copied from the source list, so DataSource holds only the current
            // page's rows.
            model.LoadPagedList(supplierPagedList);
            return model;
        }

        /// <summary>
        /// Prepare supplier detail model
        /// </summary>
        /// <param name="model"></param>
        /// <param name="supplier"></param>
        /// <returns></returns>
        public virtual async Task<SupplierDetailModel> PrepareSupplierDetailModelAsync(SupplierDetailModel model, Supplier supplier)
        {
            // The passed-in model is replaced by a mapping of the entity. Supplier must be
            // non-null because its members are read directly.
            model = supplier.ToModel<SupplierDetailModel>();
            model.Gid = supplier.Gid.ToString("N");
            model.SupplierName = await _localizationService.GetLocalizedAsync(supplier, x => x.SupplierName);
            // Looks up the owning user so their real name can be shown; Realname is read from the
            // result without a null check.
            var customer = await _userinfoService.GetUserinfoByIdAsync(supplier.UserinfoId);
            model.Realname = customer.Realname;
            model.UpdatedTime = supplier.ModifiedUtc.ToLocalTime();
            model.CreatedTime = supplier.CreatedUtc.ToLocalTime();
            // The localized description is passed through ToPlaceHolderString with "-" as the
            // placeholder.
            model.Description = (await _localizationService.GetLocalizedAsync(supplier, x => x.Description)).ToPlaceHolderString("-");
            // Only attributes that have a stored record appear here, with dropdown ids resolved
            // and dates reformatted.
            model.SupplierAttributes = await PrepareSupplierAttributesAsync(supplier);
            await PrepareSupplierContactListAsync(model, supplier);
            return model;
        }


        /// <summary>
        /// Prepare supplier contacts pageed list model
        /// </summary>
        /// <param name="model"></param>
        /// <param name="supplierContactsPagedList"></param>
        /// <returns></returns>
        public virtual async Task<SupplierContactsPagedListModel> PrepareSupplierContactsPagedListModelAsync(SupplierContactsPagedListModel model, IPagedList<SupplierContacts> supplierContactsPagedList)
        {
            // No lookups are needed per contact, so each row is built directly. The keys are
            // camel-cased field names, Gid is in "N" format and active stays a raw bool.
            model.DataSource = await supplierContactsPagedList.Select(supplierContacts =>
            {
                return new Dictionary<string, object>
                {
                    { "gid", supplierContacts.Gid.ToString("N") },
                    { "supplierContactsName", supplierContacts.SupplierContactsName },
                    { "gender", supplierContacts.Gender },
                    { "deptName", supplierContacts.DeptName },
                    { "job", supplierContacts.Job },
                    { "tel", supplierContacts.Tel },
                    { "mobile", supplierContacts.Mobile },
                    { "email", supplierContacts.Email },
                    { "qq", supplierContacts.QQ },
                    { "weixin", supplierContacts.Weixin },
                    { "active", supplierContacts.Active }
                };
            }).ToListAsync();
            // Attaches the paging metadata of the source list to the model.
            model.LoadPagedList(supplierContactsPagedList);
            return model;
        }

        /// <summary>
        /// Writes the supplier's products, with categoryId passed through to the product query, to
        /// a spreadsheet and returns the generated file name. The first row holds fixed column
        /// headers. Each later row starts with a running index from 1 and has its purchase price
        /// column set to the literal "0".
        /// </summary>
        public virtual async Task<string> ExportToExcelAsync(Supplier supplier, int categoryId = 0)
        {
            var producList = await _supplierProductService.GetListBySupplierIdAsync(supplier.Id, categoryId, "", 0, int.MaxValue);
            List<string[]> list = new List<string[]>();

            var listtemp = new List<string>()
            {
                "序号",    "商品分类",    "商品编号",    "商品名称",    "供应商",    "单位", "毛重", "净重",    "采购价",    "状态", "备注"            };
            list.Add(listtemp.ToArray());
            var i = 1;
            // Walks the supplier's product links in the order returned by the query; each becomes
            // one spreadsheet row.
            foreach (var item in producList)
            {
                // Product and category are fetched for each row, so a supplier with n products
                // costs 2n lookups.
                var product = await _productService.GetEntityByIdAsync(item.ProductId);
                var productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
                // Weights are formatted with "#0.##": 3 becomes "3", 12.5 becomes "12.5" and 0.456
                // becomes "0.46". Published chooses between two status labels.
                listtemp = new List<string>()
                {
                    i.ToString(),    productCategory.Name,    product.ProductNo,    product.ProductName,    supplier.SupplierName,    productCategory.Sku,    product.Weight.ToString("#0.##"),    product.NetWeight.ToString("#0.##"), "0",    product.Published ? "显示":"禁用", product.Description             };
                list.Add(listtemp.ToArray());
                i++;
            }
            // The file name joins the supplier name, a fixed label and the current local time
            // formatted as yyyyMMddfff (year, month, day, milliseconds), in the files\download\
            // folder.
            var fullFileName = ExcelHelper.ExportExcel($"{supplier.SupplierName}_商品列表_{DateTime.Now.ToString("yyyyMMddfff")}", list, null, @"files\download\");
            return fullFileName;
        }

        /// <summary>
        /// Returns the supplier's latest offer for the product as a formatted money string, or the
        /// plain text "0" when there is no offer.
        /// </summary>
        public async Task<string> GetLatestOfferAsync(int supplierId, int productId)
        {
            var offer = await _supplierProductPriceService.GetLatestOfferAsync(supplierId, productId);
            if (offer == null)
            {
                return "0";
            }
            // The currency comes from the quotation that the offer belongs to, read through its
            // CurrencyId.
            var quotaion = await _supplierQuotationService.GetEntityByIdAsync(offer.SupplierQuotationId);
            var digit = offer.Price;
            var currency = await _currencyService.GetCurrencyByIdAsync(quotaion.CurrencyId);
            // The offer price and the quotation's currency code are passed to MoneyToString, with
            // both flags set to false.
            return HtmlExtensions.MoneyToString(digit, false, currency.CurrencyCode, false);
        }
        #endregion Methods
    }
}
