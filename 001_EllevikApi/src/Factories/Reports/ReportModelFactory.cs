/*
 * Builds the view models behind the customer, sales and performance reports. Each "pre-model"
 * method fills the salesperson select list, which is taken from the department service for the
 * current user. The performance pre-model also defines the table columns. Each paged-list method
 * takes a list that is already paged. It loads contracts, and for customers also year-month stat
 * records, for the whole page in one query per source. It then turns every entity on the page into
 * a dictionary row whose keys are the front-end field names, and adds totals in the default
 * currency. The constructor sets the injected services once and all methods share them.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Services.Account;
using Ellevik.Services.Common;
using Ellevik.Services.Contracts;
using Ellevik.Services.Customers;
using Ellevik.Services.Directory;
using Ellevik.Services.Finance;
using Ellevik.Services.Localization;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Reports;
using Ellevik.Services.Shipments;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories.Reports
{
    /// <summary>
    /// Represents the report model factory implementation
    /// </summary>
    public partial class ReportModelFactory : IReportModelFactory
    {
        #region Fields
        private readonly ICustomerService _customerService;
        private readonly ICustomerMonthlyRecordService _customerMonthlyRecordService;
        private readonly IContractService _contractService;
        private readonly IContractChargeService _contractChargeService;
        private readonly ICurrentAccountService _currentAccountService;
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService;
        private readonly IOrderProductRecordService _orderProductRecordService;
        private readonly IProductService _productService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IDeptService _deptService;
        private readonly ICurrencyService _currencyService;
        private readonly IUserinfoService _userinfoService;
        private readonly ICountryService _countryService;
        /// <summary>
        /// Supplies the stored per-month record whose Value the customer report shows as each
        /// customer's ending receivable.
        /// </summary>
        private readonly IYearMonthStatRecordService _yearMonthStatRecordService;
        /// <summary>
        /// Gives the current user, which every pre-model method passes to the department service to
        /// build the salesperson select list.
        /// </summary>
        private readonly IWorkContext _workContext;
        private readonly ILocalizationService _localizationService;
        private readonly ILogisticsService _logisticsService;
        private readonly ILogisticsFreightForwarderMappingService _logisticsFreightForwarderMappingService;
        private readonly ILogisticsContainerProductService _logisticsContainerProductService;
        private readonly ISupplierService _supplierService;


        #endregion Fields

        #region Ctor

        /// <summary>
        /// Stores each injected service as given; no method here creates or replaces these
        /// dependencies.
        /// </summary>
        public ReportModelFactory(ICustomerService customerService,
            ICustomerMonthlyRecordService customerMonthlyRecordService,
            IContractService contractService,
            IContractChargeService contractChargeService,
            ICurrentAccountService currentAccountService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IOrderProductRecordService orderProductRecordService,
            IProductService productService,
            IProductCategoryService productCategoryService,
            IDeptService deptService,
            ICurrencyService currencyService,
            IUserinfoService userinfoService,
            ICountryService countryService,
            IYearMonthStatRecordService yearMonthStatRecordService,
            IWorkContext workContext,
            ILocalizationService localizationService,
            ILogisticsService logisticsService,
            ILogisticsFreightForwarderMappingService logisticsFreightForwarderMappingService,
            ILogisticsContainerProductService logisticsContainerProductService,
            ISupplierService supplierService)
        {
            _customerService = customerService;
            _customerMonthlyRecordService = customerMonthlyRecordService;
            _contractService = contractService;
            _contractChargeService = contractChargeService;
            _currentAccountService = currentAccountService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _orderProductRecordService = orderProductRecordService;
            _productService = productService;
            _productCategoryService = productCategoryService;
            _deptService = deptService;
            _currencyService = currencyService;
            _userinfoService = userinfoService;
            _countryService = countryService;
            _yearMonthStatRecordService = yearMonthStatRecordService;
            _workContext = workContext;
            _localizationService = localizationService;
            _logisticsService = logisticsService;
            _logisticsFreightForwarderMappingService = logisticsFreightForwarderMappingService;
            _logisticsContainerProductService = logisticsContainerProductService;
            _supplierService = supplierService;
        }

        #endregion Ctor

        #region Methods

        #region CustomerReport

        /// <summary>
        /// Prepare customer report list pre-model
        /// </summary>
        /// <param name="preModel">A pre-model to locate</param>
        /// <returns>Customer report list pre-model</returns>
        public virtual async Task<CustomerReportListPreModel> PrepareCustomerReportListPreModelAsync(CustomerReportListPreModel preModel)
        {
            // The current user is the root from which the department service builds the selectable
            // users; includeSelf is set to true on the call below.
            var userinfo = await _workContext.GetCurrentUserinfoAsync();

            //prepare available userinfos
            preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(userinfo, includeSelf: true);

            // Returns the same instance it was given, now with UserinfoList filled in.
            return preModel;
        }
        /// <summary>
        /// Prepare customer report list model
        /// </summary>
        /// <param name="model">A model to locate</param>
        /// <param name="customerPagedList"></param>
        /// <param name="storeId"></param>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="salesId"></param>
        /// <returns>Customer report list model</returns>
        public virtual async Task<CustomerReportPagedListModel> PrepareCustomerReportPagedListModelAsync(CustomerReportPagedListModel model,
            Core.IPagedList<Customer> customerPagedList, int storeId, int year, int month, int salesId)
        {
            // Turns year and month into the start and end bounds that limit the contract query
            // below to that period.
            var (startDate, endDate) = CommonHelper.GetDateTimeRange(year, month);
            // Amounts are converted by multiplying by each contract's Rate, and this currency's
            // code labels every row and total as the unit.
            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

            //Get contracts(new contracts and total money of old contracts)
            var contracts = (await _contractService.GetListForReportAsync(customerIds: customerPagedList.Select(c => c.Id).ToArray(), 
                startDate: startDate, endDate: endDate)).ToList();
            // Holds the same ids that were passed to the contract query, kept as an array for the
            // stat-record lookup, which is also filtered by store, period, salesperson and the
            // "Customer" kind.
            var customerIds = customerPagedList.Select(c => c.Id).ToArray();
            //related YearMonthStatRecord for calculate Ending_Receivable
            var yearMonthStatRecordList = (await _yearMonthStatRecordService.GetRecordListAsync(storeId, year, month, salesId,
                "Customer", customerIds)).ToList();

            // Builds one row per customer in page order, with one user lookup per row for the
            // salesperson's real name. totalMoney and receivedMoney sum only that customer's
            // contracts, after converting each one; for example, contracts of 1000 at Rate 7 and
            // 500 at Rate 1 give 7500. ending_Receivable takes the first stat record whose AssoId
            // matches the customer, or 0 when there is none.
            var dataSourceDictList = await customerPagedList.SelectAwait(async customer => new Dictionary<string, object>()
            {
                { "gid", customer.Gid.ToString("N") },
                { "customerName", customer.CustomerName },
                //业务员
                { "realname", await _userinfoService.GetUserinfoByIdAsync(customer.UserinfoId).GetAsync(m => m.Realname) },
                //合同应收
                { "totalMoney", contracts.FindAll(c => c.CustomerId == customer.Id).Sum(c => c.TotalMoney * c.Rate) },
                //合同实收
                { "receivedMoney", contracts.FindAll(c => c.CustomerId == customer.Id).Sum(c => c.ReceivedAmount * c.Rate) },
                { "currencyCode", defaultCurrency.CurrencyCode },
                //期末余额
                { "ending_Receivable", yearMonthStatRecordList.Find(ymsr => ymsr.AssoId == customer.Id)?.Value ?? 0 }
            }).ToListAsync();

            //assign fields
            model.DataSource = dataSourceDictList;
            // Paging data follows customerPagedList, not the list of row dictionaries.
            model.LoadPagedList(customerPagedList);

            // The contracts were queried only for the customer ids on this page, so these totals
            // cover the current page, not every customer. Unlike the sales report, no amount is
            // rounded before it is summed.
            model.TotalMoneySum = contracts.Sum(c => c.TotalMoney * c.Rate);
            model.ReceivedAmountSum = contracts.Sum(c => c.ReceivedAmount * c.Rate);
            // The same default currency code as the rows, so the totals and the rows share one
            // unit.
            model.CurrencyCode = defaultCurrency.CurrencyCode;

            return model;
        }

        #endregion CustomerReport

        #region SalesReport

        /// <summary>
        /// Prepare sales report list pre-model
        /// </summary>
        /// <param name="preModel">A pre-model to locate</param>
        /// <returns>Sales report list pre-model</returns>
        public virtual async Task<SalesReportListPreModel> PrepareSalesReportListPreModelAsync(SalesReportListPreModel preModel)
        {
            // As in the customer pre-model, the current user decides which users the department
            // service offers for selection.
            var userinfo = await _workContext.GetCurrentUserinfoAsync();

            //prepare available userinfos
            preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(userinfo, includeSelf: true);

            return preModel;
        }
        /// <summary>
        /// Prepare sales report list model
        /// </summary>
        /// <param name="model">A model to locate</param>
        /// <param name="userinfoIds"></param>
        /// <param name="userinfoPagedList"></param>
        /// <returns>Sales report list model</returns>
        public virtual async Task<SalesReportPagedListModel> PrepareSalesReportPagedListModelAsync(SalesReportPagedListModel model,
                int[] userinfoIds, Core.IPagedList<Userinfo> userinfoPagedList)
        {
            // These totals are updated inside the row lambda below. C# requires them to be
            // definitely assigned before that lambda captures them, which is why they are set to
            // zero before the lambda is built.
            decimal totalMoneySum, orderTotalCostSum, receivedMoneySum, salesCommissionsSum;

            var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();

            // Only contracts and orders with status Completed count toward the sales figures.
            int[] contractStatusIds = new int[] { (int)ContractStatus.Completed };
            // Loads contracts for every id in userinfoIds within the model's date range; only
            // those belonging to users on the current page reach the totals.
            var contractList = (await _contractService.GetListAsync(0, userinfoIds, contractStatusIds,
                null, null, model.StartDate, model.EndDate)).ToList();
            var orderList = (await _orderService.GetListAsync(userinfoIds, contractStatusIds, model.StartDate, model.EndDate)).ToList();

            // The four totals start at zero so that only the page's users are counted.
            totalMoneySum = 0;
            orderTotalCostSum = 0;
            receivedMoneySum = 0;
            salesCommissionsSum = 0;

            // The lambda runs once per user while ToListAsync enumerates the results. Adding to
            // the totals is a side effect, so the totals are complete only after this await
            // returns. Each contract's converted amount is rounded to 2 decimals before summing,
            // using Math.Round's default banker's rounding; for example, 33.333 at Rate 3 gives
            // 99.999, which rounds to 100.00, and 0.125 rounds to 0.12.
            var dataSourceDictList = await userinfoPagedList.Select(userinfo =>
            {
                //合同金额（业绩额）
                totalMoneySum += contractList.FindAll(c => c.UserinfoId == userinfo.Id).Sum(c => Math.Round((c.TotalMoney * c.Rate), 2));
                //电池成本
                orderTotalCostSum += 0;
                //合同实收
                receivedMoneySum += contractList.FindAll(c => c.UserinfoId == userinfo.Id).Sum(c => Math.Round((c.ReceivedAmount * c.Rate), 2));
                //提成
                salesCommissionsSum += 0;

                // Keys are the field names the report table reads. receivedMoney repeats the
                // rounded per-contract sum that was added to receivedMoneySum, so the rows on a
                // page add up to that total.
                return new Dictionary<string, object>()
                {
                    { "salesId", userinfo.Id },
                    { "salesName", userinfo.Realname },
                    //合同实收
                    { "receivedMoney", contractList.FindAll(c => c.UserinfoId == userinfo.Id).Sum(c => Math.Round((c.ReceivedAmount * c.Rate), 2)) },
                    { "categoryAmount1", 0 },
                    { "categoryAmount2", 0 },
                    { "categoryAmount3", 0 },
                    //提成
                    { "salesCommissions", 0},
                    { "symbol", defaultCurrency.CurrencyCode },
                    { "currencyCode", defaultCurrency.CurrencyCode }
                };
            }).ToListAsync();

            //assign fields
            model.DataSource = dataSourceDictList;
            // Paging data follows userinfoPagedList, not the row dictionaries.
            model.LoadPagedList(userinfoPagedList);

            // These are the totals gathered during the row projection above, so they cover only
            // the users on this page.
            model.TotalMoneySum = totalMoneySum;
            model.OrderTotalCostSum = orderTotalCostSum;
            model.ReceivedAmountSum = receivedMoneySum;
            model.SalesCommissionsSum = salesCommissionsSum;
            // All rows and totals are labelled with the default currency, because every amount was
            // multiplied by its contract's Rate.
            model.CurrencyCode = defaultCurrency.CurrencyCode;

            return model;
        }

        #endregion SalesReport

        #region PerformanceReport

        /// <summary>
        /// Prepare performance report list pre-model
        /// </summary>
        /// <param name="preModel">A model to locate</param>
        /// <param name="forExcel"></param>
        /// <returns>Performance report list pre-model</returns>
        public virtual async Task<PerformanceReportListPreModel> PreparePerformanceReportListPreModelAsync(PerformanceReportListPreModel preModel,
            bool forExcel = false)
        {
            // The current user is used only to build the salesperson select list at the end of
            // this method.
            var userinfo = await _workContext.GetCurrentUserinfoAsync();

            // The order of additions is the column order. Field must match a key in the report's
            // data rows, and FieldType (text, symbolmoney, number or boole) tells the renderer how
            // to format the cell. Without forExcel there are 15 columns. With it, 12 more are
            // inserted at fixed places, 27 in all; for example, currencyCode follows salesName and
            // receivedMoneyUSD follows receivedMoney. The Header captions are literal strings and
            // are not passed through the localization service.
            var headerList = new List<TableOptionsModel>();
            //合同编号
            headerList.Add(new TableOptionsModel() { Field = "contractNo", Header = "合同编号", FieldType = "text" });
            //订单批次
            headerList.Add(new TableOptionsModel() { Field = "contractBatch", Header = "订单号", FieldType = "text" });
            //业务员名称
            headerList.Add(new TableOptionsModel() { Field = "salesName", Header = "业务员", FieldType = "text" });
            //货币类型
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "currencyCode", Header = "货币类型", FieldType = "text" }); }
            //合同金额
            headerList.Add(new TableOptionsModel() { Field = "totalMoney", Header = "合同金额", FieldType = "symbolmoney" });
            //应收金额
            headerList.Add(new TableOptionsModel() { Field = "receivableMoney", Header = "应收金额", FieldType = "symbolmoney" });
            //实收金额
            headerList.Add(new TableOptionsModel() { Field = "receivedMoney", Header = "实收金额", FieldType = "symbolmoney" });
            //美元实收金额
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "receivedMoneyUSD", Header = "美元实收金额", FieldType = "symbolmoney" }); }
            //订单总成本
            headerList.Add(new TableOptionsModel() { Field = "totalOrderCostMoney", Header = "电池成本", FieldType = "symbolmoney" });
            //美元订单成本
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "totalOrderCostMoneyUSD", Header = "美元电池成本", FieldType = "symbolmoney" }); }
            //加购赠品成本
            headerList.Add(new TableOptionsModel() { Field = "giftCostMoney", Header = "赠品成本", FieldType = "symbolmoney" });
            //其他收入
            headerList.Add(new TableOptionsModel() { Field = "contractOtherIncome", Header = "其他收入", FieldType = "symbolmoney" });
            //其他支出
            headerList.Add(new TableOptionsModel() { Field = "contractOtherExpense", Header = "其他支出", FieldType = "symbolmoney" });
            //美元运费
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "freight", Header = "美元运费", FieldType = "symbolmoney" }); }
            //美元保费
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "premium", Header = "美元保费", FieldType = "symbolmoney" }); }
            //内陆费
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "inland", Header = "内陆费(人民币/马币)", FieldType = "symbolmoney" }); }
            //其他运费
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "otherFreight", Header = "其他运费(人民币/马币)", FieldType = "symbolmoney" }); }
            //总成本
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "totalCostMoneySum", Header = "总成本", FieldType = "symbolmoney" }); }
            //美元总成本
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "totalCostMoneySumUSD", Header = "美元总成本", FieldType = "symbolmoney" }); }
            //利润
            headerList.Add(new TableOptionsModel() { Field = "profit", Header = "利润", FieldType = "symbolmoney" });
            //美元利润
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "profitUSD", Header = "美元利润", FieldType = "symbolmoney" }); }
            //利润率
            headerList.Add(new TableOptionsModel() { Field = "profitRate", Header = "利润率", FieldType = "text" });
            //销售提成
            headerList.Add(new TableOptionsModel() { Field = "salesCommissions", Header = "销售提成", FieldType = "symbolmoney" });
            //美元提成
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "salesCommissionsUSD", Header = "美元提成", FieldType = "symbolmoney" }); }
            //合同汇率
            if (forExcel) { headerList.Add(new TableOptionsModel() { Field = "rate", Header = "合同汇率", FieldType = "number" }); }
            //是否结算
            headerList.Add(new TableOptionsModel() { Field = "clearing", Header = "是否结算", FieldType = "boole" });
            //销往地区
            headerList.Add(new TableOptionsModel() { Field = "countryName", Header = "销往地区", FieldType = "text" });

            // The header list is assigned before the awaited select-list call; both live on the
            // same pre-model.
            preModel.HeaderData = headerList;

            //prepare available userinfos
            preModel.UserinfoList = await _deptService.GetUserinfoSelectListAsync(userinfo, includeSelf: true);

            // Returns the same instance with HeaderData and UserinfoList filled in.
            return preModel;
        }

        #endregion PerformanceReport
        #endregion Methods
    }
}
