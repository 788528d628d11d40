/*
 * Builds the view models for contracts and saves posted contract forms. The models cover the edit
 * form, the rows of the paged list and their column headers, the detail page, and one product
 * table per order of a contract. Extra contract attributes are stored as generic attribute records
 * under the entity name "Contract", keyed by attribute key. Several methods read these records
 * back, and a stored attribute value id is turned into that value's localized name. On save, the
 * contract is inserted or updated first, then its attributes are saved, then a log entry is
 * written. A new contract also gets a batch number built from the current user's number and the
 * serial of the last contract.
 */
using System;
using System.Threading.Tasks;
using Ellevik.Core;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Linq;
using System.Collections.Generic;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Core.Utility;
using Ellevik.Core.Domain.Directory;
using Ellevik.Services.Common;
using Ellevik.Services.Directory;
using Ellevik.Services.Contracts;
using Ellevik.Api.Framework;
using Ellevik.Api.Models.Contracts;
using Ellevik.Api.Models.Attributes;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Common;
using Ellevik.Services.Customers;
using Ellevik.Core.Domain.Customers;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Services.Account;
using Ellevik.Services.Orders;
using Ellevik.Core.Domain.Orders;
using Ellevik.Services.Products;
using Ellevik.Core.Domain.Products;
using Ellevik.Api.Models.Products;
using Ellevik.Services.Media;
using Ellevik.Services.Localization;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Services.Suppliers;
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;
using Ellevik.Data;

namespace Ellevik.Api.Factories.Contracts
{
    /// <summary>
    /// Represents the contract model factory
    /// </summary>
    public class ContractModelFactory : IContractModelFactory
    {
        #region Fields

        /// <summary>
        /// Every service is set once by the constructor and is readonly. The factory holds no other
        /// state between calls.
        /// </summary>
        private readonly IContractService _contractService;       
        private readonly IContractAttributeService _contractAttributeService;
        private readonly IContractAttributeValueService _contractAttributeValueService;
        private readonly IContractLogService _contractLogService;
        private readonly ICustomerService _customerService;
        private readonly ICountryService _countryService;
        private readonly ICurrencyService _currencyService;
        private readonly IDeptService _deptService;
        private readonly IGenericAttributeRecordService _genericAttributeRecordService;
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService;
        private readonly IOrderProductBomService _orderProductBomService;
        private readonly IOrderProductRecordService _orderProductRecordService;
        private readonly ISupplierService _supplierService;
        private readonly IProductService _productService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IProductCategoryAttributeValueService _productCategoryAttributeValueService;
        private readonly IProductDisplayFieldService _productDisplayFieldService;       
        private readonly IPictureService _pictureService;
        private readonly IUserinfoService _userinfoService;        
        private readonly ILocalizationService _localizationService;
        private readonly IWorkContext _workContext;
        private readonly IProductDisplayFieldFactory _productDisplayFieldFactory;
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;
        #endregion

        #region Ctor

        /// <summary>
        /// Only stores the dependencies; no lookups run until one of the Prepare or Post methods is
        /// called.
        /// </summary>
        public ContractModelFactory(
            IContractService contractService,
            IContractAttributeService contractAttributeService,
            IContractAttributeValueService contractAttributeValueService,
            IContractLogService contractLogService,
            ICustomerService customerService,
            ICountryService countryService,
            ICurrencyService currencyService,
            IDeptService deptService,
            IGenericAttributeRecordService genericAttributeRecordService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IOrderProductBomService orderProductBomService,
            IOrderProductRecordService orderProductRecordService,
            ISupplierService supplierService,
            IProductService productService,
            IProductCategoryService productCategoryService,
            IProductCategoryAttributeValueService productCategoryAttributeValueService,
            IProductDisplayFieldService productDisplayFieldService,
            IPictureService pictureService,
            IUserinfoService userinfoService,
            ILocalizationService localizationService,
            IWorkContext workContext,
            IProductDisplayFieldFactory productDisplayFieldFactory,
            IProductCategoryModelFactory productCategoryModelFactory)
        {
            _contractService = contractService;
            _contractAttributeService = contractAttributeService;
            _contractAttributeValueService = contractAttributeValueService;
            _contractLogService = contractLogService;
            _customerService = customerService;
            _countryService = countryService;
            _currencyService = currencyService;
            _deptService = deptService;
            _genericAttributeRecordService = genericAttributeRecordService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _orderProductBomService = orderProductBomService;
            _orderProductRecordService = orderProductRecordService;
            _supplierService = supplierService;
            _productService = productService;
            _productCategoryService = productCategoryService;
            _productCategoryAttributeValueService = productCategoryAttributeValueService;
            _productDisplayFieldService = productDisplayFieldService;
            _pictureService = pictureService;
            _userinfoService = userinfoService;
            _localizationService = localizationService;
            _workContext = workContext;
            _productDisplayFieldFactory = productDisplayFieldFactory;
            _productCategoryModelFactory = productCategoryModelFactory;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 生成合同模型
        /// </summary>
        /// <param name="model"></param>
        /// <param name="contract"></param>
        /// <returns></returns>
        public async virtual Task<ContractModel> PrepareContractModelAsync(ContractModel model, Contract contract)
        {
            // The current user is needed only in the create case, where the blank form shows the
            // creator's real name.
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();

            // A null contract means a blank create form. The caller's model is kept and only
            // Realname is filled in, so values the caller set beforehand survive.
            if (contract==null)
            {
                model.Realname = currentUserinfo.Realname;                
            }
            else
            {
                var customer = await _customerService.GetEntityByIdAsync(contract.CustomerId);
                // In the edit case the incoming model is replaced by a fresh mapping from the
                // entity. Anything the caller put on the passed model is dropped.
                model = contract.ToModel<ContractModel>();
                // On edit, Realname shows the contract's owner (UserinfoId), not the user who is
                // viewing it.
                model.Realname = (await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId)).Realname;
                // The customer option's value is the Gid in "N" format (32 hex digits, no
                // hyphens). PostContractModelAsync reads this value back through ToGuid to find
                // the customer id.
                model.SelectedCustomer = new SelectListItem { Text = customer.CustomerName, Value = customer.Gid.ToString("N") };
                // Country is optional. A CountryId of 0 leaves SelectedCountry unset, which
                // matches the 0 that PostContractModelAsync stores when no country is selected.
                if (contract.CountryId > 0)
                {
                    model.SelectedCountry = new SelectListItem
                    {
                        Text = (await  _countryService.GetEntityByIdAsync(contract.CountryId)).CountryName,
                        Value = contract.CountryId.ToString()
                    };
                }                
            }

            // The currency list, trade terms and attributes are filled for both create and edit.
            model.CurrencyList = await _currencyService.GetCurrencyListAsync();

            model.TradeTermsList = EnumUti.GetSelectList(typeof(TradeTerms), false, "0");

            // The contract may be null here. PrepareAttributeModelAsync then returns every
            // attribute with an empty value.
            model.Attributes = await PrepareAttributeModelAsync(contract);

            // With exactly one currency, that currency is preselected by parsing its option Value
            // as the id; a single option with Value "3" sets CurrencyId to 3. This also overrides
            // a mapped CurrencyId on edit.
            if (model.CurrencyList.Count() == 1)
                model.CurrencyId = int.Parse(model.CurrencyList.First().Value);

            return model;
        }

        /// <summary>
        /// 生成合同列表模型
        /// </summary>
        /// <param name="model"></param>
        /// <param name="contractPagedList"></param>
        /// <returns></returns>
        public async virtual Task<ContractPagedListModel> PrepareContractPagedListModelAsync(ContractPagedListModel model, IPagedList<Contract> contractPagedList)
        {

            // Each contract on the page becomes a dictionary row. Its keys are the field names
            // that PrepareContractListPreModelAsync uses for the column headers, plus gid,
            // currencyCode and active.
            model.DataSource = await contractPagedList.SelectAwait(async contract =>
            {
                var customer = await _customerService.GetEntityByIdAsync(contract.CustomerId);
                // The country lookup can come back empty when a contract has no country, so
                // countryName is set to null in that case.
                var country = await _countryService.GetEntityByIdAsync(contract.CountryId);

                // tradeTerms casts the stored id to the TradeTerms enum and uses its description.
                // launchDate is a server-local "yyyy/MM/dd" string once execution has started, and
                // "" before that. createdTime stays a DateTime.
                var data = new Dictionary<string, object>()
                {
                    { "gid", contract.Gid.ToString("N") },
                    { "contractNo", contract.ContractNo },
                    { "contractBatch", contract.ContractBatch },
                    { "customerName",await _localizationService.GetLocalizedAsync(customer, x => x.CustomerName) },
                    { "tradeTerms",((TradeTerms)contract.TradeTermsId).GetDescription() },
                    { "countryName", country == null ? null : await _localizationService.GetLocalizedAsync(country, x => x.CountryName) },
                    { "currencyCode", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m=>m.CurrencyCode) },
                    { "totalMoney",contract.TotalMoney },                   
                    { "contractStatus", await _localizationService.GetLocalizedEnumAsync(contract.ContractStatus) },
                    { "realname", await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId).GetAsync(m=>m.Realname) },
                    { "active", contract.Active },
                    { "launchDate", contract.ExecutionStartDateUtc.HasValue? contract.ExecutionStartDateUtc.Value.ToLocalTime().ToString("yyyy/MM/dd") : "" },
                    { "createdTime", contract.CreatedUtc.ToLocalTime() },
                };

                //附加属性
                var genericAttributes = await _genericAttributeRecordService.GetAttributesForEntityAsync(contract.Id, "Contract");

                // Each stored attribute becomes a column under its own key, with dropdown choices
                // shown as the value's localized name. If an attribute key equals a fixed key such
                // as "contractNo", Dictionary.Add throws.
                foreach (var item in genericAttributes)
                {
                    data.Add(item.Key, await GetAttributeValueAsync(item));
                }

                return data;
            }).ToListAsync();

            // The paging data of the source list is copied onto the model only after all rows are
            // built.
            model.LoadPagedList(contractPagedList);
            return model;
        }

        /// <summary>
        /// 合同列表前端模型
        /// </summary>
        /// <param name="preModel"></param>
        /// <returns></returns>
        public async virtual Task<ContractListPreModel> PrepareContractListPreModelAsync(ContractListPreModel preModel)
        {
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();

            // Columns come in a fixed order: contract and customer columns, then one column per
            // contract attribute, then money, status, salesperson and a date column.
            var tableOptions = new List<TableOptionsModel>();

            var contractAttributeList = await _contractAttributeService.GetListAsync(true);

            tableOptions.Add(new TableOptionsModel() { Field = "contractNo", Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractNo"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "contractBatch", Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractBatch"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "customerName", Header = await _localizationService.GetResourceAsync("customers.customer.fields.customerName"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "tradeTerms", Header = await _localizationService.GetResourceAsync("contracts.contract.fields.tradeTerms"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "countryName", Header = await _localizationService.GetResourceAsync("contracts.contract.fields.countryName"), FieldType = "text" });

            foreach (var attribute in contractAttributeList)
            {
                // The header is the attribute's stored Name as it is; it does not go through
                // localization here. The field is the attribute key, which matches the row keys
                // added in PrepareContractPagedListModelAsync.
                tableOptions.Add(new TableOptionsModel { Field = attribute.Key, Header = attribute.Name, FieldType = "text" });
            }

            // totalMoney is the only column with the "money" field type.
            tableOptions.Add(new TableOptionsModel() { Field = "totalMoney", Header = await _localizationService.GetResourceAsync("contracts.contract.fields.totalMoney"), FieldType = "money" });                
            tableOptions.Add(new TableOptionsModel() { Field = "contractStatus", Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractStatus"), FieldType = "text" });
            tableOptions.Add(new TableOptionsModel() { Field = "realname", Header = await _localizationService.GetResourceAsync("contracts.contract.fields.sales"), FieldType = "text" });
            // Lists for executing or completed contracts show the launch date column. All other
            // statuses show the creation time with the "date" type. Both keys exist in every list
            // row.
            if (preModel.ContractStatusId == (int)ContractStatus.ExecutingOrder || preModel.ContractStatusId == (int)ContractStatus.Completed)
                tableOptions.Add(new TableOptionsModel() { Field = "launchDate", Header = await _localizationService.GetResourceAsync("contracts.contract.fields.launchdate"), FieldType = "text" });
            else
                tableOptions.Add(new TableOptionsModel() { Field = "createdTime", Header = await _localizationService.GetResourceAsync("common.createdTime"), FieldType = "date" });


            preModel.HeaderData = tableOptions;

            //销售人员
            if (preModel.ContractStatusId != 0)
            {
                // The salesperson filter options are built only when a specific status is
                // requested. A status id of 0 leaves UserinfoList untouched.
                preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(currentUserinfo, true);
            }

            //排序方式
            preModel.SortTypeList = await _contractService.GetSortTypeSelectListAsync();


            return preModel;
        }

        /// <summary>
        /// 合同详情模型
        /// </summary>
        /// <param name="model"></param>
        /// <param name="contract"></param>
        /// <returns></returns>
        public async virtual Task<ContractDetailModel> PrepareContractDetailModelAsync(ContractDetailModel model, Contract contract)
        {
            // Currency and customer are loaded first, because the mapping below replaces the model
            // and these values are then set on top of it.
            var currency = await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId);
            var customer = await _customerService.GetEntityByIdAsync(contract.CustomerId);

            // The caller's model is discarded and rebuilt from the entity. The lines below
            // overwrite or add the display fields.
            model = contract.ToModel<ContractDetailModel>();

            // Gids use the "N" format here as well, the same form PostContractModelAsync parses
            // back.
            model.Gid = contract.Gid.ToString("N");
            model.CustomerGid = customer.Gid.ToString("N");
            model.CustomerName = customer.CustomerName;            
            // ContractName and Description are localized. CustomerName is taken from the entity as
            // it is.
            model.ContractName = await _localizationService.GetLocalizedAsync(contract, x => x.ContractName);
            model.SalesName = (await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId)).Realname;
            model.CurrencyCode = currency.CurrencyCode;
            model.CurrencyName = currency.CurrencyName;
            model.TradeTerms = ((TradeTerms)contract.TradeTermsId).GetDescription();
            // The null-conditional gives a null CountryName when the contract has no country.
            model.CountryName = (await _countryService.GetEntityByIdAsync(contract.CountryId))?.CountryName;
            model.ContractStatusId = contract.ContractStatusId;
            model.ContractStatus = await _localizationService.GetLocalizedEnumAsync(contract.ContractStatus);
            model.ModifiedTime = contract.ModifiedUtc.ToLocalTime();
            model.CreatedTime = contract.CreatedUtc.ToLocalTime();
            // Description goes through ToPlaceHolderString with "-", the same helper the order
            // tables use for their cells.
            model.Description = (await _localizationService.GetLocalizedAsync(contract, x => x.Description)).ToPlaceHolderString("-");

            // Only attributes that have a stored record appear on the detail page.
            model.ContractAttributes = await PrepareContractAttributesAsync(contract);

            return model;
        }

        /// <summary>
        /// 提交合同
        /// </summary>
        /// <param name="model"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public async virtual Task<ContractModel> PostContractModelAsync(ContractModel model, SubmitMethod method = SubmitMethod.Create)
        {
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();

            // The customer is resolved from the posted option value, which is the Gid. If no
            // customer is found, the id falls back to 0.
            int customerId = (await  _customerService.GetCustomerByGuidAsync((model.SelectedCustomer?.Value).ToGuid()))?.Id ?? 0;
            // A missing country selection gives 0. A non-numeric option value makes int.Parse
            // throw.
            int countryId = model.SelectedCountry == null ? 0 : int.Parse(model.SelectedCountry?.Value ?? "0");

            Contract contract;

            if (method == SubmitMethod.Create)
            {

                // After mapping, the fields the server owns are set explicitly: Gid, owner, batch,
                // rate, timestamps and status.
                contract = model.ToEntity<Contract>();

                contract.Gid = Guid.NewGuid();

                contract.UserinfoId = currentUserinfo.Id;
                contract.CustomerId = customerId;
                // The batch number is generated from the current user's employee number; see
                // GetNewContractBatchAsync.
                contract.ContractBatch = await GetNewContractBatchAsync(currentUserinfo.Id);
                // The exchange rate is copied from the chosen currency at save time and falls back
                // to 1 if the currency is not found. Later rate changes reach the contract only
                // when it is saved again.
                contract.Rate = (await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId))?.Rate ?? 1;
                contract.CountryId = countryId;
                contract.ModifiedUtc = DateTime.UtcNow;
                contract.CreatedUtc = DateTime.UtcNow;
                // A new contract always starts in Draft, whatever status was posted.
                contract.ContractStatus = ContractStatus.Draft;

                // The attributes and the log entry are written after the insert, because both
                // refer to the contract and its Id.
                await _contractService.InsertAsync(contract);

                await SaveContractAttributesAsync(contract, model.Attributes);

                _contractLogService.Information(contract.Id, currentUserinfo.Id, "创建合同信息");
            }
            else
            {
                // On update the existing entity is loaded by Gid and the posted model is mapped
                // onto it. This branch does not reassign owner, batch, created time or status.
                contract = await _contractService.GetContractByGuidAsync(model.Gid.ToGuid());

                contract = model.ToEntity(contract);
                contract.CustomerId = customerId;
                // The rate is refreshed from the currency's current rate on every update, not kept
                // from creation.
                contract.Rate = (await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId))?.Rate ?? 1;
                contract.CountryId = countryId;
                contract.ModifiedUtc = DateTime.UtcNow;
                await _contractService.UpdateAsync(contract);


                await SaveContractAttributesAsync(contract, model.Attributes);


                _contractLogService.Information(contract.Id, currentUserinfo.Id, "修改合同信息");
            }

            // The Gid is written back in "N" format, so after a create the caller learns the new
            // contract's id.
            model.Gid = contract.Gid.ToString("N");

            return model;
        }

        /// <summary>
        /// Saves the posted attribute values of a contract, on create and on update alike.
        /// </summary>
        private async Task SaveContractAttributesAsync(Contract contract, IList<AttributeModel> attributes)
        {
            // For each posted attribute, the definition is found by key. The posted Value is then
            // compared with the names of the definition's predefined values. The matching id is
            // stored with the raw value, or 0 when nothing matches, as with free text or file ids.
            foreach (var item in attributes)
            {
                var attribute = await _contractAttributeService.GetContractAttributeByKeyAsync(item.Key);

                var values =(await _contractAttributeValueService.GetListAsync(attribute.Id)).ToList();
                // With values "A" (id 5) and "B" (id 6), a posted "B" stores 6, a posted "C"
                // stores 0, and an attribute without predefined values stores 0. The comparison is
                // case-sensitive.
                int AttributeValueId = values.Count > 0 ? values.Find(pcav => pcav.Name.Equals(item.Value))?.Id ?? 0 : 0;

                await _genericAttributeRecordService.SaveAttributeAsync(contract, item.Key, item.Value, AttributeValueId);
            }
        }

        /// <summary>
        /// 生成合同订单模型列表
        /// </summary>
        /// <param name="contract"></param>
        /// <returns></returns>
        public async virtual Task<IList<ContractOrderModel>> PrepareContractOrderModelListAsync(Contract contract)
        {
            // Builds one table model per order of the contract, each with its own header, rows and
            // totals.
            IList<ContractOrderModel> orderModels = new List<ContractOrderModel>();

            foreach (var order in await _orderService.GetListByContractIdAsync(contract.Id, "productCategory"))
            {
                var productCategory = await _productCategoryService.GetEntityByIdAsync(order.ProductCategoryId);

                // The title is the order number and the localized category name joined by "_";
                // order "A1" in category "Cable" gives "A1_Cable".
                var orderTitle = order.OrderNo;
                orderTitle += "_" + await _localizationService.GetLocalizedAsync(productCategory, x => x.Name);

                // The rows, the BOM lookup and TotalSalesQuantity all use this same list of order
                // products.
                var orderProductPagedList = await _orderProductService.GetPagedListAsync(order.Id);

                //生成表头
                var productCategoryForOrderDisplayPagedListModel = new ProductDisplayFieldPagedListModel
                {
                    ProductCategoryId = order.ProductCategoryId
                };

                // The header columns come from the display-field factory for the order's category
                // and the Order field type. The row keys below use the same category's display
                // fields.
                var  headerData  = await _productDisplayFieldFactory.PrepareTableOptionsModelAsync(productCategory.Id, ProductDisplayFieldType.Order);

                // The category settings hold the enable flags that decide which optional columns
                // each row gets.
                var productCategoryPara = await _productCategoryModelFactory.PrepareProductCategoryParaModelAsync(productCategory.Id);

                var productDisplayFields = await _productDisplayFieldService.GetListAsync(productCategory.Id, ProductDisplayFieldType.Order);

                //生成数据
                var dataSource = new List<Dictionary<string, object>>();

                var orderProductBoms = (await _orderProductBomService.GetListAsync(orderProductPagedList.Select(op => op.Id).ToArray())).ToList();

                foreach (var orderProduct in orderProductPagedList)
                {
                    // These are the values recorded for this order product; they are matched to
                    // display fields by key.
                    var orderProductDisplayPagedList = await _orderProductRecordService.GetPagedListAsync(orderProduct.Id);

                    var orderProductDisplayList = orderProductDisplayPagedList.ToList();

                    var product = await _productService.GetEntityByIdAsync(orderProduct.ProductId);

                    // The "n" format gives the same 32-digit form as "N", because Guid format
                    // specifiers ignore case.
                    var data = new Dictionary<string, object>()
                    {
                        {"id", orderProduct.Id },
                        {"orderGid", (await _orderService.GetEntityByIdAsync(orderProduct.OrderId)).Gid.ToString("n") },
                        {"productNo", orderProduct.ProductNo },
                        {"categoryName", (await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId)).Name }
                    };


                    if (productCategoryPara.ProductNameEnable)
                        data.Add("productName", orderProduct.ProductName);
                    if (productCategoryPara.BrandEnable)
                        data.Add("brandName", orderProduct.BrandName);

                    // Each display field takes the recorded value with the same key, or null when
                    // no record exists. A key already in the row, such as productName, keeps its
                    // earlier value, and the ContainsKey check stops Add from throwing.
                    foreach (var pdf in productDisplayFields)
                    {
                        var opr = orderProductDisplayList.Find(opr => opr.Key.Equals(pdf.Key));

                        var value = opr?.Value.ToPlaceHolderString("-");

                        if (!data.ContainsKey(pdf.Key))
                            data.Add(pdf.Key, value);
                    }

                    // The pallet type name comes from the category attribute value. It is null
                    // when the value is not found; otherwise it goes through ToPlaceHolderString
                    // with the given placeholder text.
                    var palletType = (await _productCategoryAttributeValueService.GetEntityByIdAsync(orderProduct.PalletTypeId))?.Name.ToPlaceHolderString("无托盘");
                    // The pallet fields are always added, whatever the category flags say.
                    data.Add("palletType", palletType);
                    data.Add("palletSize", orderProduct.PalletSize);
                    data.Add("palletQuantity", orderProduct.PalletQuantity);
                    data.Add("palletNo", orderProduct.PalletNo);
                    data.Add("palletDescription", orderProduct.PalletDescription);

                    // The sku column shows the category-level unit from the category settings, not
                    // a value from the product.
                    if (productCategoryPara.StockEnable)
                        data.Add("sku", productCategoryPara.Sku);
                    if (productCategoryPara.SupplierEnable)
                        data.Add("supplierName", (await _supplierService.GetEntityByIdAsync(orderProduct.SupplierId))?.SupplierName);
                    // "#0.###" keeps up to three decimals and drops trailing zeros: 12.5 gives
                    // "12.5" and 3.14159 gives "3.142".
                    if (productCategoryPara.WeightEnable)
                        data.Add("weight", orderProduct.Weight.ToString("#0.###"));
                    if (productCategoryPara.NetWeightEnable)
                        data.Add("netWeight", orderProduct.NetWeight.ToString("#0.###"));

                    // salesQuantity is always present and uses up to two decimals: 7 gives "7" and
                    // 2.5 gives "2.5".
                    data.Add("salesQuantity", orderProduct.SalesQuantity.ToString("#0.##"));
                    if (productCategoryPara.ProductCostEnable)
                        data.Add("productCost", orderProduct.ProductCost);
                    if (productCategoryPara.PriceEnable)
                    {
                        data.Add("contractPrice", orderProduct.ContractPrice);
                        // The amount is computed per row and not rounded; a price of 12.5 and a
                        // quantity of 4 give 50. It is added only together with contractPrice.
                        data.Add("amount", orderProduct.ContractPrice * orderProduct.SalesQuantity);
                    }

                    dataSource.Add(data);
                }

                // The order totals come from the stored order fields, except TotalSalesQuantity,
                // which is summed over the listed products. The currency is the contract's
                // currency for every order. OrderPictureNumber is fixed at 0 and sorting is turned
                // off.
                var orderModel = new ContractOrderModel()
                {
                    OrderGid = order.Gid.ToString("N"),
                    OrderNo = order.OrderNo,
                    OrderTitle = orderTitle,
                    HeaderData = headerData,
                    DataSource = dataSource,
                    OrderTotalCostMoney = order.OrderTotalCostMoney,
                    OrderTotalMoney = order.OrderTotalMoney,
                    CurrencyCode = (await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId)).CurrencyCode,
                    OrderTotalWeight = order.OrderTotalWeight,
                    OrderTotalNetWeight = order.OrderTotalNetWeight,
                    TotalSalesQuantity = orderProductPagedList.Sum(op => op.SalesQuantity),
                    OrderPictureNumber = 0,
                    Sku = productCategory.Sku,
                    WeightSku = productCategory.WeightSku,
                    SortEnable = false
                };

                orderModels.Add(orderModel);
            }

            return orderModels;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// 生成属性模型
        /// </summary>
        /// <param name="contract"></param>
        /// <returns></returns>
        private async Task<IList<AttributeModel>> PrepareAttributeModelAsync(Contract contract)
        {
            // Lists the contract attribute definitions with argument false; each becomes an
            // AttributeModel holding the contract's current stored value.
            var contractAttributes = await _contractAttributeService.GetListAsync(false);

            // For a new contract the dictionary stays empty, so every attribute's Value becomes
            // "".
            var genericAttributes = new Dictionary<string, string>();
            if (contract != null)
            {
                genericAttributes = await _genericAttributeRecordService.GetAttributeValuesAsync(contract.Id, "Contract");
            }

            

            // An attribute with no stored value for this contract gets "". Each attribute's
            // options are loaded by a separate PrepareAttributeValueAsync call.
            return await contractAttributes.SelectAwait(async attribute => new AttributeModel()
            {
                Name = await _localizationService.GetLocalizedAsync(attribute, x => x.Name),
                Key = attribute.Key,
                Value = genericAttributes.ContainsKey(attribute.Key) ? genericAttributes[attribute.Key] : "",
                IsRequired = attribute.IsRequired,
                ControlType = attribute.AttributeControlType.ToString(),
                Values = await PrepareAttributeValueAsync(attribute.Id),
            }).ToListAsync();
        }

        /// <summary>
        /// 生成属性明细模型
        /// </summary>
        /// <param name="attributeId"></param>
        /// <returns></returns>
        private async Task<IEnumerable<SelectListItem>> PrepareAttributeValueAsync(int attributeId)
        {
            var attributeValues = await _contractAttributeValueService.GetListAsync(attributeId);

            // Each predefined value becomes an option: Text is the localized name, Value is the id
            // as a string, and Selected comes from IsPreSelected.
            return await attributeValues.SelectAwait(async cav =>
            {
                var selectListItem = new SelectListItem();

                selectListItem.Text = await _localizationService.GetLocalizedAsync(cav, x => x.Name);
                selectListItem.Value = cav.Id.ToString();
                selectListItem.Selected = cav.IsPreSelected;

                return selectListItem;
            }).ToListAsync();


        }

        /// <summary>
        /// 生成合同附加属性列表
        /// </summary>
        /// <param name="contract"></param>
        /// <returns></returns>
        private async Task<IList<PageDetailModel>> PrepareContractAttributesAsync(Contract contract)
        {
            // Goes through the attribute definitions in list order and pairs each one with the
            // stored record that has the same key. Definitions without a record are left off the
            // detail page.
            var contractAttributes = await _contractAttributeService.GetListAsync(false);

            var records = (await _genericAttributeRecordService.GetAttributesForEntityAsync(contract.Id, "Contract")).ToList();


            var contractAttributeModelList = new List<PageDetailModel>();
            foreach (var item in contractAttributes)
            {
                var record = records.Find(r => r.Key.Equals(item.Key));
                if (record != null)
                {
                    string value = "";
                    // Values are shown by control type: a dropdown shows the chosen value's
                    // localized name, a date is reformatted, a file is turned from a picture id
                    // into a URL, and anything else is shown raw.
                    switch (item.AttributeControlType)
                    {
                        case AttributeControlType.DropdownList:
                            value = await GetAttributeValueAsync(record);
                            break;

                        case AttributeControlType.DateSelect:
                            // Text that does not parse as a date gives "", and text that does
                            // parse is shown as "yyyy/MM/dd".
                            value = DateTime.TryParse(record.Value, out DateTime time) ? DateTime.Parse(record.Value).ToString("yyyy/MM/dd") : "";
                            break;
                        case AttributeControlType.File:
                            // For files the stored value is a picture id. A value that is not an
                            // integer makes int.Parse throw.
                            value = await _pictureService.GetPicUrlAsync(int.Parse(record.Value));
                            break;
                        default:
                            value = record.Value;
                            break;
                    }

                    // Name is the definition's stored name. FieldType is the lower-cased control
                    // type name, so DateSelect becomes "dateselect".
                    contractAttributeModelList.Add(new PageDetailModel { Name = item.Name, Value = value, FieldType =item.AttributeControlType.ToString().ToLower() });
                }
            }

            return contractAttributeModelList;
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private async Task<string> GetAttributeValueAsync(GenericAttributeRecord record)
        {

            // A missing record gives "", which keeps list cells empty instead of null.
            if (record == null)
            {
                return "";
            }

            // An id of 0 means no predefined value matched at save time, so the raw stored text is
            // shown.
            if (record.AttributeValueId == 0)
            {
                return record.Value;
            }

            var atrributeValue = await _contractAttributeValueService.GetEntityByIdAsync(record.AttributeValueId);

            // If the referenced value is not found, the raw stored text is used instead of the
            // localized name.
            return atrributeValue == null ? record.Value : await _localizationService.GetLocalizedAsync(atrributeValue, x => x.Name);
        }

        /// <summary>
        /// 获取新的合同编号
        /// </summary>
        /// <param name="userinfoId"></param>
        /// <returns></returns>
        private async Task<string> GetNewContractBatchAsync(int userinfoId)
        {
            //员工编号
            var userinfo = await _userinfoService.GetUserinfoByIdAsync(userinfoId);
            // A user without an employee number gets "99" in the batch.
            string employeeNO = string.IsNullOrEmpty(userinfo.UserinfoNo) ? "99" : userinfo.UserinfoNo;

            //合同编号                      
            var lastContract = await _contractService.GetLastContractAsync();
            // When there is no previous contract, or its batch is empty, numbering starts at 0001;
            // employee "07" gives two year digits, "07" and "0001".
            if (lastContract == null || string.IsNullOrEmpty(lastContract.ContractBatch))
            {                
                return DateTime.UtcNow.ToString("yy") + employeeNO + "0001";
            }

            // Leading "C" characters are trimmed first and then leading "M" characters, so
            // "CM12070015" and "C12070015" both become "12070015".
            string batch = lastContract.ContractBatch;
            batch = batch.TrimStart('C');
            batch = batch.TrimStart('M');
                      
            int serial = 0;
            // The last four characters are parsed as the serial; "12070015" gives 15. A batch of
            // four characters or fewer leaves the serial at 0, so the next one is 0001.
            if (batch.Length > 4)
                serial = int.Parse(batch[^4..]);

            // The serial continues from the last contract that GetLastContractAsync returns,
            // whoever owns it, so 15 becomes 16 even when the employee part changes.
            serial++;

            // "0000" pads to four digits, so 16 gives "0016". A serial of 10000 is written in full
            // as "10000".
            return DateTime.UtcNow.ToString("yy") + employeeNO + serial.ToString("0000");
        }

        #endregion
    }
}
