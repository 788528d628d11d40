/*
 * Keeps one receivable statistics record per customer, store and calendar month, plus a combined
 * record under store id 0. CalculateStatAsync loads the store list and then recalculates records
 * in the background. Each record is fetched or created through GetCustomerMonthlyRecordAsync. It
 * is then refilled by UpdateCustomerMonthlyRecordRecordAsync from container loading, freight and
 * payment totals. Each month's opening balance is read from the previous month's stored closing
 * balance, so months must be recalculated oldest first for balances to chain correctly.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Stores;
using Ellevik.Data;
using Ellevik.Services.Finance;
using Ellevik.Services.Logging;
using Ellevik.Services.Contracts;
using Ellevik.Services.Shipments;
using Ellevik.Services.Stores;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace Ellevik.Services.Customers
{
    /// <summary>
    /// 客户月统计记录服务
    /// </summary>
    public partial class CustomerMonthlyRecordService : ICustomerMonthlyRecordService
    {
        #region Fields

        /// <summary>
        /// Holds the stored monthly records; every read, insert and update in this class goes
        /// through it.
        /// </summary>
        private readonly IRepository<CustomerMonthlyRecord> _customerMonthlyRecordRepository;
        /// <summary>
        /// Read only by GetList2Async, which joins customers to filter records by the customer's
        /// UserinfoId.
        /// </summary>
        private readonly IRepository<Customer> _customerRepository;
        private readonly IStoreService _storeService;
        private readonly IContractService _contractService;
        /// <summary>
        /// Supplies the monthly receivable freight added into the closing balance.
        /// </summary>
        private readonly ILogisticsService _logisticsService;
        /// <summary>
        /// Supplies payment entries when the combined store-0 record sums received money.
        /// </summary>
        private readonly ICurrentAccountService _currentAccountService;
        /// <summary>
        /// Supplies per-store received totals for records whose store id is not 0.
        /// </summary>
        private readonly IContractCurrentAccountService _contractCurrentAccountMappingService;
        /// <summary>
        /// Supplies loaded quantity, contract amount and cost for the month's container loadings.
        /// </summary>
        private readonly ILogisticsContainerProductService _logisticsContainerProductService;
        private readonly ILogger _logger;

        #endregion

        #region Ctor

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="customerMonthlyRecordRepository">客户月统计记录数据操作</param>
        /// <param name="customerRepository">客户数据操作</param>
        /// <param name="storeService">仓库服务</param>
        /// <param name="contractService">合同服务</param>
        /// <param name="logisticsService">物流服务</param>
        /// <param name="currentAccountService">流水账服务</param>
        /// <param name="contractCurrentAccountMappingService">合同流水账对应服务</param>
        /// <param name="logisticsContainerProductService">集装箱商品服务</param>
        /// <param name="logger">日志服务</param>
        public CustomerMonthlyRecordService(IRepository<CustomerMonthlyRecord> customerMonthlyRecordRepository
            , IRepository<Customer> customerRepository
            , IStoreService storeService
            , IContractService contractService
            , ILogisticsService logisticsService
            , ICurrentAccountService currentAccountService
            , IContractCurrentAccountService contractCurrentAccountMappingService
            , ILogisticsContainerProductService logisticsContainerProductService
            , ILogger logger
            )
        {
            _customerMonthlyRecordRepository = customerMonthlyRecordRepository;
            _customerRepository = customerRepository;
            _storeService = storeService;
            _contractService = contractService;
            _logisticsService = logisticsService;
            _currentAccountService = currentAccountService;
            _contractCurrentAccountMappingService = contractCurrentAccountMappingService;
            _logisticsContainerProductService = logisticsContainerProductService;
            _logger = logger;
        }

        #endregion



        #region Methods


        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="entity">客户月统计记录</param>
        /// <returns>任务</returns>
        public virtual async Task InsertAsync(CustomerMonthlyRecord entity)
        {
            // Used by GetCustomerMonthlyRecordAsync to persist a record it has just created.
            await _customerMonthlyRecordRepository.InsertAsync(entity);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="entity">客户月统计记录</param>
        /// <returns>任务</returns>
        public virtual async Task UpdateAsync(CustomerMonthlyRecord entity)
        {
            // Called at the end of every recalculation to persist the refreshed figures.
            await _customerMonthlyRecordRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="entity">客户月统计记录</param>
        /// <returns>任务</returns>
        public virtual async Task DeleteAsync(CustomerMonthlyRecord entity)
        {
            await _customerMonthlyRecordRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// 根据主键获取客户月统计记录
        /// </summary>
        /// <param name="id">客户月统计记录标识</param>
        /// <returns>客户月统计记录</returns>
        public virtual async Task<CustomerMonthlyRecord> GetEntityByIdAsync(int id)
        {
            // The argument values are passed unchanged to the repository lookup.
            return await this._customerMonthlyRecordRepository.GetByIdAsync(id,cache => default, true);
        }

        /// <summary>
        /// 根据仓库和客户以及年月获取客户月统计记录
        /// </summary>
        /// <param name="storeId">仓库标识</param>
        /// <param name="customerId">客户标识</param>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <returns>客户月统计记录</returns>
        public virtual async Task<CustomerMonthlyRecord> GetCustomerMonthlyRecordAsync(int storeId, int customerId, int year, int month)
        {
            // Store, customer, year and month together select the record for one customer in one
            // store for one month.
            var query = _customerMonthlyRecordRepository.Table.Where(rs => rs.StoreId == storeId)
                .Where(rs => rs.CustomerId == customerId)
                .Where(rs => rs.Year == year)
                .Where(rs => rs.Month == month);
            // When a match exists, the first matching row is returned and nothing is written.
            if (query.Any())
            {
                return await query.FirstOrDefaultAsync();
            }

            // Otherwise a record with only its key fields set is created, and all its amounts keep
            // their type defaults until a recalculation fills them. As a result, callers never
            // receive null.
            var newRecord = new CustomerMonthlyRecord()
            {
                StoreId = storeId,
                CustomerId = customerId,
                Year = year,
                Month = month,

            };
            // The record is inserted before it is returned, so a following UpdateAsync works on a
            // stored entity.
            await InsertAsync(newRecord);
            return newRecord;
        }

        /// <summary>
        /// 根据仓库和客户以及年月获取上一个月的客户月统计记录
        /// </summary>
        /// <param name="storeId">仓库标识</param>
        /// <param name="customerId">客户标识</param>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <returns>客户月统计记录</returns>
        public virtual async Task<CustomerMonthlyRecord> GetPreviousCustomerMonthlyRecordAsync(int storeId, int customerId, int year, int month)
        {
            // Steps back one calendar month and wraps across the year. Month 1 of year Y becomes
            // month 12 of year Y-1, and month 7 becomes month 6 of the same year.
            if (month == 1)
            {
                year = year - 1;
                month = 12;
            }
            else
            {
                month = month - 1;
            }
            var query = _customerMonthlyRecordRepository.Table.Where(rs => rs.StoreId == storeId)
                .Where(rs => rs.CustomerId == customerId)
                .Where(rs => rs.Year == year)
                .Where(rs => rs.Month == month);
            // Unlike GetCustomerMonthlyRecordAsync, this method creates nothing and returns null
            // when the earlier month has no record.
            return await query.FirstOrDefaultAsync();
        }


        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="storeId">仓库标识符</param>
        /// <returns>客户列表</returns>
        public virtual async Task<IList<CustomerMonthlyRecord>> GetListAsync(
            int storeId,int year,int month, int[] customerIds)
        {
            // Only customers listed in customerIds are returned, so an empty array yields an empty
            // list. Results are ordered by record id.
            return await _customerMonthlyRecordRepository.Table.Where(rs => rs.StoreId == storeId)
                .Where(rs => rs.Year == year)
                .Where(rs => rs.Month == month)
                .Where(rs => customerIds.Contains(rs.CustomerId))
                .OrderBy(c => c.Id).ToListAsync();
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="storeId">仓库标识符</param>
        /// <returns>客户列表</returns>
        public virtual async Task<IList<CustomerMonthlyRecord>> GetList2Async(
            int storeId, int year, int month,  int salesId)
        {
            // Store, year and month are always applied. Sales filtering is added only when salesId
            // is positive.
            var query = _customerMonthlyRecordRepository.Table.Where(rs => rs.StoreId == storeId)
                .Where(rs => rs.Year == year)
                .Where(rs => rs.Month == month);

            // A salesId of 0 or less skips the join and returns every customer's record for that
            // store and month.
            if (salesId > 0)
            {
                // The inner join keeps only records whose customer row exists and has UserinfoId
                // equal to salesId.
                query = from c in query
                        join c2 in _customerRepository.Table on c.CustomerId equals c2.Id
                        where c2.UserinfoId == salesId
                        select c;
            }

            // Ordering is applied after the optional join, so both paths return rows ordered by
            // record id.
            query = query.OrderBy(c => c.Id);

            return await query.ToListAsync();
        }




        /// <summary>
        /// 计算统计 
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <param name="customerId">客户标识</param>
        /// <returns>任务</returns>
        public virtual async Task CalculateStatAsync(int year, int month, int customerId)
        {
            // The stores are read before the background work starts, so the loops below iterate
            // over this snapshot.
            var stores = await _storeService.GetAllStoresAsync();
            // Runs in the background and is not awaited, so the caller returns once the store list
            // is loaded. Any exception inside is caught and logged here and never reaches the
            // caller. The requested month is recalculated first when it is not the current one,
            // then the current calendar month.
            _ = Task.Run(async () =>
            {
                try {
                    // The earlier month is recalculated before the current one because the
                    // current month copies its closing balance as the opening balance. Reversing
                    // the two blocks would carry a stale figure forward.
                    if (month != DateTime.Now.Month || year != DateTime.Now.Year)
                    {
                        // Store id 0 is the combined total across all warehouses. It is refreshed
                        // alongside every individual store. Get-or-create, so a month without a
                        // record gets one.
                        var customerMonthlyRecord = await GetCustomerMonthlyRecordAsync(0, customerId, year, month);
                        await UpdateCustomerMonthlyRecordRecordAsync(customerMonthlyRecord);

                        foreach (var store in stores)
                        {
                            customerMonthlyRecord = await GetCustomerMonthlyRecordAsync(store.Id, customerId, year, month);
                            await UpdateCustomerMonthlyRecordRecordAsync(customerMonthlyRecord);

                        }
                    }

                    // The current calendar month is always refreshed. When the requested month is
                    // the current month, the block above is skipped and the month is calculated
                    // only once.
                    var customerMonthlyRecord0 = await GetCustomerMonthlyRecordAsync(0, customerId, DateTime.Now.Year, DateTime.Now.Month);
                    await UpdateCustomerMonthlyRecordRecordAsync(customerMonthlyRecord0);

                    // Each store's current-month record is recalculated in turn, after the
                    // combined store-0 record.
                    foreach (var store in stores)
                    {
                        customerMonthlyRecord0 = await GetCustomerMonthlyRecordAsync(store.Id, customerId, DateTime.Now.Year, DateTime.Now.Month);
                        await UpdateCustomerMonthlyRecordRecordAsync(customerMonthlyRecord0);

                    }
                } catch (Exception ex) {
                    // The customer id is included in the logged message so a failed run can be
                    // traced to one customer.
                    await _logger.ErrorAsync("客户月统计记录更新错误，customerId：" + customerId.ToString(), ex);
                    
                }
            });
        }


        /// <summary>
        /// 更新统计信息 
        /// </summary>
        /// <param name="customerMonthlyRecord">客户月统计记录</param>
        /// <returns>任务</returns>
        public async virtual Task UpdateCustomerMonthlyRecordRecordAsync(CustomerMonthlyRecord customerMonthlyRecord)
        {
            // The tuple's first item is used as the month's start and its second as its end. Every
            // total below is limited to this range.
            var dateRange = CommonHelper.GetDateTimeRange(customerMonthlyRecord.Year, customerMonthlyRecord.Month);
            var startTime = dateRange.Item1;
            var endTime = dateRange.Item2;

            // Stays 0 when no record exists for the previous month, so a customer's first recorded
            // month opens with no receivable.
            var beginingReceivable = 0m;

            //前一月的期末应收账款是本月的期初应收账款
            var previousCustomerMonthlyRecord = await GetPreviousCustomerMonthlyRecordAsync(customerMonthlyRecord.StoreId, customerMonthlyRecord.CustomerId,
                customerMonthlyRecord.Year, customerMonthlyRecord.Month);
            if (previousCustomerMonthlyRecord != null)
            {
                // Copies the stored closing figure from the earlier month. It is not recomputed,
                // so a stale earlier record carries its value forward.
                beginingReceivable = previousCustomerMonthlyRecord.EndingReceivable;
            }

            #region 物流已装柜数量、物流已装柜合同总金额、物流已装柜总成本 
            // The quantity is summed in memory from the individual loading rows. Amount and cost
            // come from separate aggregate calls that use the same store, date range and customer.
            var lcps = await _logisticsContainerProductService.GetLoadingListAsync(customerMonthlyRecord.StoreId,
                startTime, endTime, customerId: customerMonthlyRecord.CustomerId);
            var shippedQuantity = lcps.Sum(lcp => lcp.ShippedQuantity);
            var shippedQuantityPrice = await _logisticsContainerProductService.GetLoadingAmountAsync(customerMonthlyRecord.StoreId,
                startTime, endTime, customerId: customerMonthlyRecord.CustomerId);
            var shippedTotalCost = await _logisticsContainerProductService.GetLoadingCostAsync(customerMonthlyRecord.StoreId,
                startTime, endTime, customerId: customerMonthlyRecord.CustomerId);

            #endregion

            #region 物流应收金额 
            // Freight is added to the balance as money owed by the customer.
            var receivableFreight = await _logisticsService.GetMonthlyReceivableFreight(customerMonthlyRecord.StoreId, startTime, endTime,
                 customerId: customerMonthlyRecord.CustomerId);
            #endregion

            #region 已收款金额 
            decimal receivedAmount = 0;

            //仓库为0表示合计
            if (customerMonthlyRecord.StoreId == 0)
            {
                // For the combined record, payment entries are fetched for the customer and month
                // with no store filter.
                var cas = (await _currentAccountService.GetPagedListAsync(customerId: customerMonthlyRecord.CustomerId
               , startDate: startTime
               , endDate: endTime)).ToList();
                // Each entry counts as Money multiplied by Rate. For example, entries of 100 at
                // rate 7 and 50 at rate 1 sum to 750.
                receivedAmount = cas.Sum(ca => ca.Money * ca.Rate);
            }
            else
            {
                // For a single store, the received total comes from the contract-to-payment
                // mapping, limited to that store and customer, with no sales filter.
                receivedAmount = await _contractCurrentAccountMappingService.GetContractCurrentAccountTotalMoneyAsync(
                    storeId: customerMonthlyRecord.StoreId, salesIds: null, startDateUtc: startTime, endDateUtc: endTime
                , customerId: customerMonthlyRecord.CustomerId);
            }
            #endregion

            #region 完结差额 
            var customerContracts = (await _contractService.GetListAsync(storeId: customerMonthlyRecord.StoreId, contractStatusIds: new int[] { 60 },
                finishStartDateUtc: startTime, finishEndDateUtc: endTime, customerId: customerMonthlyRecord.CustomerId)).ToList();
            var completeDifference = 0;
            #endregion
            #region 期末应收账款
            // Closing balance is opening plus shipped contract amount minus received plus freight
            // plus completion difference. For example, 1000 + 5000 - 3000 + 200 + 0 gives 3200.
            var endingReceivable = beginingReceivable + shippedQuantityPrice - receivedAmount + receivableFreight + completeDifference;
            #endregion

            // Every computed field is overwritten. Rerunning the calculation on unchanged source
            // data reproduces the same record rather than adding to it.
            customerMonthlyRecord.BeginingReceivable = beginingReceivable;
            customerMonthlyRecord.ShippedQuantity = shippedQuantity;
            customerMonthlyRecord.ShippedContractTotalMoney = shippedQuantityPrice;
            customerMonthlyRecord.ShippedTotalCost = shippedTotalCost;
            customerMonthlyRecord.ReceivedAmount = receivedAmount;
            customerMonthlyRecord.ReceivableFreight = receivableFreight;
            customerMonthlyRecord.CompleteDifference = completeDifference;
            customerMonthlyRecord.EndingReceivable = endingReceivable;
            // The persisted EndingReceivable becomes the next month's opening balance when that
            // month is recalculated.
            await UpdateAsync(customerMonthlyRecord);
        }
        #endregion
    }
}
