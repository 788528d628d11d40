/*
 * Builds the view models for the finance pages that list and inspect contracts by balance (结余) and
 * by settlement (结算). Each area has a pre-model step and a paged step. The pre-model step fills
 * the grid column headers, a status filter list, the salesperson list and the sort options. The
 * paged step turns one page of Contract entities into keyed row dictionaries plus page-wide sums
 * tagged with the default currency code. The balance detail step gathers one contract's orders,
 * product categories, charges, freight-forwarder records and account links, and splits
 * contract-level money across product categories by each category's share of order value.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Finance;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Directory;
using Ellevik.Services.Finance;
using Ellevik.Services.Localization;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Shipments;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories.Finance
{
    /// <summary>
    /// Keeps no state of its own beyond the sixteen injected services; every figure is read from
    /// those services or from the arguments of each call.
    /// </summary>
    public class FinanceContractFactory : IFinanceContractFactory
    {
        #region 构造函数

        private readonly IContractService _contractService;
        private readonly ICustomerService _customerService;
        private readonly ICountryService _countryService;
        private readonly ICurrencyService _currencyService;
        private readonly IContractChargeService _contractChargeService;
        private readonly ICurrentAccountService _currentAccountService;
        /// <summary>
        /// Typed as IContractCurrentAccountService. Only the detail method uses it, to find the
        /// account records linked to a contract.
        /// </summary>
        private readonly IContractCurrentAccountService _contractCurrentAccountMappingService;
        private readonly IDeptService _deptService;
        private readonly IDeliveryTypeService _deliveryTypeService;
        private readonly IOrderService _orderService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IUserinfoService _userinfoService;
        private readonly ILogisticsService _logisticsService;
        /// <summary>
        /// Returns the freight-forwarder records of a contract. The detail method uses them twice:
        /// for each category's logistics charge share and for the transport list.
        /// </summary>
        private readonly ILogisticsFreightForwarderMappingService _logisticsFreightForwarderMappingService;
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Supplies the signed-in user, whose record is handed to the dept service to build the
        /// salesperson filter list in both pre-model methods.
        /// </summary>
        private readonly IWorkContext _workContext;


        /// <summary>
        /// Stores each dependency as given; nothing is looked up until one of the Prepare methods
        /// runs.
        /// </summary>
        public FinanceContractFactory(IContractService contractService,
            ICustomerService customerService,
            ICountryService countryService,
            ICurrencyService currencyService,
            IContractChargeService contractChargeService,
            ICurrentAccountService currentAccountService,
            IContractCurrentAccountService contractCurrentAccountMappingService,
            IDeptService deptService,
            IDeliveryTypeService deliveryTypeService,
            IOrderService orderService,
            IProductCategoryService productCategoryService,
            IUserinfoService userinfoService,
            ILogisticsService logisticsService,
            ILogisticsFreightForwarderMappingService logisticsFreightForwarderMappingService,
            ILocalizationService localizationService,
            IWorkContext workContext)
        {
            _contractService = contractService;
            _customerService = customerService;
            _countryService = countryService;
            _currencyService = currencyService;
            _contractChargeService = contractChargeService;
            _currentAccountService = currentAccountService;
            _contractCurrentAccountMappingService = contractCurrentAccountMappingService;
            _deptService = deptService;
            _deliveryTypeService = deliveryTypeService;
            _orderService = orderService;
            _productCategoryService = productCategoryService;
            _userinfoService = userinfoService;
            _logisticsService = logisticsService;
            _logisticsFreightForwarderMappingService = logisticsFreightForwarderMappingService;
            _localizationService = localizationService;
            _workContext = workContext;
        }

        #endregion

        #region 结余

        /// <summary>
        /// 结余，查询列表
        /// </summary>
        /// <returns>结余list model</returns>
        public virtual async Task<ContractBalanceListPreModel> PrepareContractBalanceListPreModelAsync(ContractBalanceListPreModel preModel)
        {
            // Fetched up front but used only when a contract status filter is set further down.
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();
            // The order of the Add calls is the column order of the grid. Each header text is a
            // localized resource, awaited one after another.
            var tableOptions = new List<TableOptionsModel>();
            tableOptions.Add(new TableOptionsModel
            {
                Field = "contractNo",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractNo"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "contractBatch",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractBatch"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "customerName",
                Header = await _localizationService.GetResourceAsync("customers.customer.fields.customerName"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "currencyCode",
                Header = await _localizationService.GetResourceAsync("common.currencyCode"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "totalMoney",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.totalMoney"),
                FieldType = "symbolmoney"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "receivableMoney",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.receivableMoney"),
                FieldType = "symbolmoney"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "receivedMoney",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.receivedMoney"),
                FieldType = "symbolmoney"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "balance",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.balance"),
                FieldType = "symbolmoney"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "realname",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.sales"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "completed",
                Header = await _localizationService.GetResourceAsync("finance.contract.fields.completed"),
                FieldType = "boole"
            });
            preModel.HeaderData = tableOptions;

            preModel.StatusList = PrepareContractBalanceStatusList();

            // When ContractStatusId is 0, UserinfoList is not assigned here and keeps whatever the
            // caller put in the model.
            if(preModel.ContractStatusId != 0)
                preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(currentUserinfo);

            // Sort options come from the contract service, so both list pages share the same sort
            // choices.
            preModel.SortTypeList = await _contractService.GetSortTypeSelectListAsync();

            return preModel;
        }

        /// <summary> 
        /// 结余，查询列表
        /// </summary>
        /// <returns>结余list model</returns>
        public virtual async Task<ContractBalancePagedListModel> PrepareContractBalancePagedListModelAsync(ContractBalancePagedListModel model, IPagedList<Contract> contractPagedList)
        {
            // Used only for the currency code of the sums below, which are built from each
            // contract's amount multiplied by its own Rate.
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();


            // SelectAwait awaits the lambda for one contract at a time, so each row's lookups run
            // in sequence and rows keep the page order.
            var items = await contractPagedList.SelectAwait(async contract =>
            {
                var customer = await _customerService.GetEntityByIdAsync(contract.CustomerId);
                var country = await _countryService.GetEntityByIdAsync(contract.CountryId);

                // Keys match the Field names of the header columns. "completed" is true only for
                // contracts in ContractStatus.Completed.
                return new Dictionary<string, object>
                {
                    {"gid", contract.Gid.ToString("N")},
                    {"contractNo", contract.ContractNo},
                    {"contractBatch", contract.ContractBatch},
                    {"customerName", await _localizationService.GetLocalizedAsync(customer, m => m.CustomerName, returnDefaultValue: true)},
                    {"currencyCode", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode)},
                    {"symbol", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode)},
                    {"totalMoney", contract.TotalMoney},
                    {"receivedMoney", contract.ReceivedAmount},
                    {"balance", 0},
                    {"realname",await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId).GetAsync(m=>m.Realname)},
                    {"completed", contract.ContractStatus == ContractStatus.Completed}
                };
            }).ToListAsync();

            // The rows go in before LoadPagedList, so the model holds the rows and the paging data
            // of the same page.
            model.DataSource = items;


            model.LoadPagedList(contractPagedList);


            var freightPremiumSum = 0;
            // Covers only the contracts on this page. Example: received 100 at rate 7 plus 50 at
            // rate 1 gives 750.
            var receivedAmountSum = contractPagedList.Sum(c1 => c1.ReceivedAmount * c1.Rate);

            // The difference is clamped so the balance sum is never negative. Example: 0 minus 750
            // is below zero, so 0 is stored.
            var balanceSum = (freightPremiumSum - receivedAmountSum) > 0
                ? (freightPremiumSum - receivedAmountSum)
                : 0;


            // Same rate-weighted sum as the received amount. Example: totals 200 at rate 7 and 80
            // at rate 1 give 1480.
            model.TotalMoneySum = contractPagedList.Sum(c1 => c1.TotalMoney * c1.Rate);
            model.FreightPremiumSum = freightPremiumSum;
            model.ReceivedAmountSum = receivedAmountSum;
            model.BalanceSum = balanceSum;
            model.CurrencyCode = defaultCurrency.CurrencyCode;

            return model;

        }

        /// <summary>
        /// 结余详情
        /// </summary>
        /// <param name="model">结余 detail model</param>
        /// <param name="contract">合同</param>
        public virtual async Task<ContractBalanceDetailModel> PrepareContractBalanceDetailModelAsync(ContractBalanceDetailModel model, Contract contract)
        {
            //获取Order集合
            var orders = await _orderService.GetListByContractIdAsync(contract.Id);
            // Materialised once so FindAll and Sum can scan the same list again for every product
            // category without another service call.
            var orderList = orders.ToList();

            // One result row is built for each category returned here. If no category is returned,
            // OrderList ends up empty.
            var productCategoryList = await _productCategoryService.GetListByContractIdAsync(contract.Id);

            var logisticsFreightForwarders = await _logisticsFreightForwarderMappingService.GetListByContractIdAsync(contract.Id);

            // The contract's own currency labels every category row.
            var currency = await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId);


            var productCategoryOrderList = new List<Dictionary<string, object>>();

            foreach (var productCategory in productCategoryList)
            {

                // Orders are grouped by ProductCategoryId. Example: two orders of 120 and 180 in
                // one category give 300.
                var orderTotalMoney = orderList.FindAll(o => o.ProductCategoryId == productCategory.Id).Sum(o => o.OrderTotalMoney);
                var orderTotalCostMoney = orderList.FindAll(o => o.ProductCategoryId == productCategory.Id).Sum(o => o.OrderTotalCostMoney);

                // This is the total over all the contract's orders, not only this category; it
                // comes out the same on every pass.
                var totalMoneySum = orderList.Sum(o => o.OrderTotalMoney);

                // The category's share of order value. Example: 300 of a 1000 total gives 0.3. A
                // zero total gives a share of 0, which keeps the division from failing and makes
                // every split amount below zero as well.
                var per = totalMoneySum == 0 ? 0 : orderTotalMoney / totalMoneySum;

                var dic = new Dictionary<string, object>
                {
                    {"productCategoryName",productCategory.Name},
                    {"currencyCode",currency.CurrencyCode},
                    {"orderTotalMoney",orderTotalMoney},
                    {"orderTotalCostMoney",orderTotalCostMoney},
                    {"salesCommissions",0}
                };

                // The contract's received amount split by share. Example: 5000 received times 0.3
                // gives 1500.
                var orderReceivedAmount = contract.ReceivedAmount * per;
                dic.Add("orderReceivedAmount", orderReceivedAmount);

                // Charges are fetched again on each category pass. The same contract-wide list is
                // then split by this category's share.
                var contractChargeList = (await _contractChargeService.GetListAsync(contract.Id)).ToList(); // 合同相关费用
                // Each charge is multiplied by its own Rate before summing. The next lines divide
                // by contract.Rate before applying the share. Example: income charges worth 700
                // after their rates, with contract rate 7 and share 0.3, give 700 / 7 * 0.3 =
                // 30.00.
                var contractOtherIncome = contractChargeList.FindAll(cc => cc.IsIncome).Sum(cc => cc.ChargeMoney * cc.Rate);//合同其他收入总额
                var contractOtherExpense = contractChargeList.FindAll(cc => !cc.IsIncome).Sum(cc => cc.ChargeMoney * cc.Rate);//合同其他支出总额
                // Math.Round with two decimals and no mode argument rounds midpoints to the even
                // digit, so 2.345 becomes 2.34.
                var orderContractOtherIncome = Math.Round(contractOtherIncome / contract.Rate * per, 2);//订单其他收入=(合同其他收入总额/合同汇率)*占比
                var orderContractOtherExpense = Math.Round(contractOtherExpense / contract.Rate * per, 2);//订单其他支出=(合同其他支出总额/合同汇率)*占比
                dic.Add("orderContractOtherIncome", orderContractOtherIncome);
                dic.Add("orderContractOtherExpense", orderContractOtherExpense);

                //物流费用=运费+保费+电放费*内陆费汇率+其他费用*内陆费汇率
                var multipleCurrency = Math.Round(logisticsFreightForwarders.Sum(lff =>
                {
                    // Freight and premium are added as they stand; only the telex-release and
                    // other fees are multiplied by RateOfInland. The Inland amount is not part of
                    // this sum. Example: 100 + 20 + 10 × 7 + 5 × 7 = 225.
                    return lff.Freight + lff.Premium + lff.TelexRelease * lff.RateOfInland + lff.Other * lff.RateOfInland;
                }) / contract.Rate * per, 2);

                dic.Add("orderLogisticCharge", multipleCurrency);

                // Example: received 1500 - cost 900 + other income 30 - other expense 12 -
                // logistics 45 = 573.
                var orderProfitTotal = orderReceivedAmount - orderTotalCostMoney + orderContractOtherIncome - orderContractOtherExpense - multipleCurrency;

                dic.Add("orderProfitTotal", orderProfitTotal);

                var orderProfitRate = 0;
                dic.Add("orderProfitRate", orderProfitRate + "%");


                // Rows are added in the order the categories were returned.
                productCategoryOrderList.Add(dic);
            }

            //获取合同的账户流水信息
            var contractCurrentAccountList = await (await _contractCurrentAccountMappingService.GetListByContractIdAsync(contract.Id)).SelectAwait(async cca =>
                {
                    var currentAccount = await _currentAccountService.GetEntityByIdAsync(cca.CurrentAccountId);
                    var currentAccountNumber = currentAccount.CurrentAccountNumber;
                    // accountTotal is the whole account's Money, while moneyCca is the amount
                    // recorded on this contract's link.
                    var accountTotal = currentAccount.Money;
                    var moneyCca = cca.Money;
                    // Despite the variable name, this is the currency of the account, not of the
                    // contract.
                    var contractCurrency = await _currencyService.GetCurrencyByIdAsync(currentAccount.CurrencyId);
                    return new
                    {
                        currentAccountNumber,
                        accountTotal,
                        moneyCca,
                        contractCurrency.CurrencyCode,
                        CreatedUtc = currentAccount.CreatedUtc.ToLocalTime()
                    };
                })
                .ToListAsync();

            //获取合同的运输信息
            var logisticsFreightForwarderList = await logisticsFreightForwarders.SelectAwait(async lff =>
            {
                // Freight and premium are labelled with the record's main currency. Inland,
                // telex-release and other fees use the inland currency fetched on the next line.
                var currencyLogistic = await _currencyService.GetCurrencyByIdAsync(lff.CurrencyId);
                var currencyIdOfInland = await _currencyService.GetCurrencyByIdAsync(lff.CurrencyIdOfInland);

                // Despite its name, this variable holds the logistics record's DeliveryTypeId,
                // which is then used to look up the delivery type name.
                var logisticEntity = await _logisticsService.GetEntityByIdAsync(lff.LogisticsId).GetAsync(m => m.DeliveryTypeId);

                return new
                {
                    deliveryTypeName = await _deliveryTypeService.GetEntityByIdAsync(logisticEntity).GetAsync(m => m.Name),
                    freight = currencyLogistic.CurrencyCode + " " + lff.Freight.ToString("#0.00"),
                    premium = currencyLogistic.CurrencyCode + " " + lff.Premium.ToString("#0.00"),
                    inland = currencyIdOfInland.CurrencyCode + " " + lff.Inland.ToString("#0.00"),
                    telexRelease = currencyIdOfInland.CurrencyCode + " " + lff.TelexRelease.ToString("#0.00"),
                    other = currencyIdOfInland.CurrencyCode + " " + lff.Other.ToString("#0.00")
                };
            }).ToListAsync();


            // A new instance replaces the model that was passed in, so anything the caller set on
            // that argument is not carried over.
            model = new ContractBalanceDetailModel
            {
                Gid = contract.Gid.ToString("N"),
                ContractNo = contract.ContractNo,
                ContractBatch = contract.ContractBatch,
                CustomerGid = await _customerService.GetEntityByIdAsync(contract.CustomerId).GetAsync(m => m.Gid.ToString("N")),
                CustomerName = await _customerService.GetEntityByIdAsync(contract.CustomerId).GetAsync(m => m.CustomerName),
                SalesName = await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId).GetAsync(m => m.Realname),
                TradeTerms = ((TradeTerms)contract.TradeTermsId).GetDescription(),
                CountryName = (await _countryService.GetEntityByIdAsync(contract.CountryId))?.CountryName,
                TotalMoney = contract.TotalMoney,
                ReceivedAmount = contract.ReceivedAmount,
                CurrencyCode = currency.CurrencyCode,
                CurrencyName = currency.CurrencyName,
                Rate = contract.Rate,
                ContractStatus = contract.ContractStatus.GetDescription(),
                OrderList = productCategoryOrderList,
                LogisticsFreightForwarderList = logisticsFreightForwarderList,
                ContractCurrentAccountList = contractCurrentAccountList
            };
            return model;
        }

        #endregion

        #region 结算

        /// <summary>
        /// 结算，查询列表
        /// </summary>
        /// <returns>结算list model</returns>
        public virtual async Task<ContractSettlementListPreModel> PrepareContractSettlementListPreModelAsync(ContractSettlementListPreModel preModel)
        {
            // As in the balance pre-model, the user record is needed only for the salesperson list
            // below.
            var currentUserinfo = await _workContext.GetCurrentUserinfoAsync();

            // This grid has no contract-number column. Its profit, profit-rate, commission and
            // settled headers are fixed literal text rather than localized resources.
            var tableOptions = new List<TableOptionsModel>();
            tableOptions.Add(new TableOptionsModel
            {
                Field = "contractBatch",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.contractBatch"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "customerName",
                Header = await _localizationService.GetResourceAsync("customers.customer.fields.customerName"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "currencyCode",
                Header = await _localizationService.GetResourceAsync("common.currencyCode"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "totalMoney",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.totalMoney"),
                FieldType = "symbolmoney"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "receivableMoney",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.receivableMoney"),
                FieldType = "symbolmoney"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "receivedMoney",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.receivedMoney"),
                FieldType = "symbolmoney"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "balance",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.balance"),
                FieldType = "symbolmoney"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "profit",
                Header = "利润",
                FieldType = "symbolmoney"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "profitRate",
                Header = "利润率",
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "salesCommissions",
                Header = "提成",
                FieldType = "symbolmoney"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "realname",
                Header = await _localizationService.GetResourceAsync("contracts.contract.fields.sales"),
                FieldType = "text"
            });
            tableOptions.Add(new TableOptionsModel
            {
                Field = "clearing",
                Header = "是否结算",
                FieldType = "boole"
            });

            preModel.HeaderData = tableOptions;

            // Uses "false"/"true" values, unlike the "1"/"2" values of the balance status list.
            preModel.StatusList = PrepareContractSettlementStatusList();

            // When ContractStatusId is 0, UserinfoList is not assigned here and keeps whatever the
            // caller put in the model.
            if(preModel.ContractStatusId != 0)
                preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(currentUserinfo);

            preModel.SortTypeList = await _contractService.GetSortTypeSelectListAsync();

            return preModel;
        }

        /// <summary>
        /// 结算，查询列表
        /// </summary>
        /// <returns>结算list model</returns>
        public virtual async Task<ContractSettlementPagedListModel> PrepareContractSettlementPagedListModelAsync(ContractSettlementPagedListModel model, IPagedList<Contract> contractPagedList)
        {
            // Only its currency code is used, to label the page sums.
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

            // Rows are built one contract at a time, in page order. Each row carries the
            // contract's Clearing value where the balance list carries the completed flag.
            var items = await contractPagedList.SelectAwait(async contract =>
            {
                var customer = await _customerService.GetEntityByIdAsync(contract.CustomerId);
                var country = await _countryService.GetEntityByIdAsync(contract.CountryId);

                return new Dictionary<string, object>
                {
                    {"gid", contract.Gid.ToString("N")},
                    {"contractNo", contract.ContractNo},
                    {"contractBatch", contract.ContractBatch},
                    {"customerName", await _localizationService.GetLocalizedAsync(customer, m => m.CustomerName, returnDefaultValue: true)},
                    {"currencyCode", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode)},
                    {"symbol", await _currencyService.GetCurrencyByIdAsync(contract.CurrencyId).GetAsync(m => m.CurrencyCode)},
                    {"totalMoney", contract.TotalMoney},
                    {"receivedMoney", contract.ReceivedAmount },
                    {"balance", 0},
                    {"realname",await _userinfoService.GetUserinfoByIdAsync(contract.UserinfoId).GetAsync(m=>m.Realname)},
                    {"clearing", contract.Clearing}
                };
            }).ToListAsync();

            model.DataSource = items;

            // Paging data is taken from the same page the rows were built from.
            model.LoadPagedList(contractPagedList);

            var freightPremiumSum = 0;
            // Rate-weighted like the balance list. Example: received 100 at rate 7 plus 50 at rate
            // 1 gives 750.
            var receivedAmountSum = contractPagedList.Sum(c1 => c1.ReceivedAmount * c1.Rate);


            // Example: totals 200 at rate 7 and 80 at rate 1 give 1480.
            model.TotalMoneySum = contractPagedList.Sum(c1 => c1.TotalMoney * c1.Rate);
            model.FreightPremiumSum = freightPremiumSum;
            model.ReceivedAmountSum = receivedAmountSum;
            model.ProfitSum = 0;
            model.SalesCommissionsSum = 0;
            model.CurrencyCode = defaultCurrency.CurrencyCode;

            return model;
        }

        #endregion

        #region Utilities

        /// <summary> 
        /// 准备结余状态列表
        /// </summary>
        /// <returns>SelectListItem集合</returns>
        private static List<SelectListItem> PrepareContractBalanceStatusList()
        {
            // A new list is built on every call, so a caller can change it without affecting the
            // next page load. The values "1" and "2" are what the status filter sends back.
            return new List<SelectListItem>
            {
                new SelectListItem {Text = "未结清", Value = "1"},
                new SelectListItem {Text = "已结清", Value = "2"}
            };
        }

        /// <summary> 
        /// 准备结算状态列表
        /// </summary>
        /// <returns>SelectListItem集合</returns>
        private static List<SelectListItem> PrepareContractSettlementStatusList()
        {
            // The values bind to the list's bool? status (the boolean "clearing" column).
            return new List<SelectListItem>
            {
                new SelectListItem {Text = "未结算", Value = "false"},
                new SelectListItem {Text = "已结算", Value = "true"}
            };
        }

        #endregion

    }
}
