/*
 * Keeps monthly statistic headers, each identified by store id, year, month and sales id, and
 * recomputes customer receivable records under them. CalculateStatByShippedAsync finds or creates
 * the current month's headers for store id 0 and for every store, each with sales id 0 and with
 * the contract's UserinfoId. It then hands them to a background task. For each header not marked
 * Complete, that task writes Begining_Receivable and Ending_Receivable records through the record
 * service and stamps LastModifiedUtc. Each month's figures chain from the previous month's
 * Ending_Receivable for the same store and sales id, so a month is only right once its predecessor
 * has been computed.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Reports;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Core.Domain.Stores;
using Ellevik.Data;
using Ellevik.Services.Contracts;
using Ellevik.Services.Finance;
using Ellevik.Services.Logging;
using Ellevik.Services.Shipments;
using Ellevik.Services.Stores;
using System.Data.SqlTypes;

namespace Ellevik.Services.Reports
{
    public partial class YearMonthStatService : IYearMonthStatService
    {
        #region Fields

        /// <summary>
        /// Headers are matched on StoreId, Year, Month and SalesId together; GetYearMonthStatAsync
        /// and GetPreviousYearMonthStatAsync both rely on that combination.
        /// </summary>
        private readonly IRepository<YearMonthStat> _yearMonthStatRepository;
        private readonly IStoreService _storeService;
        private readonly IContractService _contractService;
        private readonly ICurrentAccountService _currentAccountService;
        private readonly IYearMonthStatRecordService _yearMonthStatRecordService;
        private readonly ILogisticsContainerProductService _logisticsContainerProductService;
        private readonly ILogger _logger;

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="yearMonthStatRepository"></param>
        public YearMonthStatService(IRepository<YearMonthStat> yearMonthStatRepository, 
            IStoreService storeService,
            IContractService contractService,
            ICurrentAccountService currentAccountService,
            IYearMonthStatRecordService yearMonthStatRecordService,
            ILogisticsContainerProductService logisticsContainerProductService,
            ILogger logger)
        {
            _yearMonthStatRepository = yearMonthStatRepository;
            _storeService = storeService;
            _contractService = contractService;
            _currentAccountService = currentAccountService;
            _yearMonthStatRecordService = yearMonthStatRecordService;
            _logisticsContainerProductService = logisticsContainerProductService;
            _logger = logger;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Create entity
        /// </summary>
        /// <returns></returns>
        public virtual async Task InsertAsync(YearMonthStat entity)
        {
            await _yearMonthStatRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Update entity
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual async Task UpdateAsync(YearMonthStat entity)
        {
            await _yearMonthStatRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Delete entity
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual async Task DeleteAsync(YearMonthStat entity)
        {
            await _yearMonthStatRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// Get entity by entity identifier
        /// </summary>
        /// <param name="id">Entity identifier</param>
        /// <returns>attribute</returns>
        public virtual async Task<YearMonthStat> GetEntityByIdAsync(int id)
        {
            return await _yearMonthStatRepository.GetByIdAsync(id, cache => null);
        }

        /// <summary>
        /// Get entity by stat date
        /// </summary>
        /// <param name="storeId">The identifier of store</param>
        /// <param name="year">The value of year of stat</param>
        /// <param name="month">The value of month of stat</param>
        /// <param name="salesId">The identifier of sales</param>
        /// <returns>YearMonthStat</returns>
        public virtual async Task<YearMonthStat> GetYearMonthStatAsync(int storeId, int year, int month, int salesId = 0)
        {
            // SalesId is compared exactly here, so salesId 0 matches only headers stored with
            // SalesId 0, not every sales person.
            var query = from rs in _yearMonthStatRepository.Table
                        where rs.StoreId == storeId && rs.Year == year && rs.Month == month && rs.SalesId == salesId
                        select rs;

            // Find-or-create: Any() is a synchronous round trip, and FirstOrDefaultAsync has no
            // ordering, so the row returned among several matches is not fixed.
            if (query.Any())
            {
                return await query.FirstOrDefaultAsync();
            }
            else
            {
                // A new header starts with Complete false, so ExecuteUpdateTaskAsync will process
                // it; both timestamps are UTC. Callers therefore always get a header back, at the
                // cost of a database insert on first lookup.
                var yearMonthStat = new YearMonthStat()
                {
                    StoreId = storeId,
                    Year = year,
                    Month = month,
                    SalesId = salesId,
                    Complete = false,
                    LastModifiedUtc = DateTime.UtcNow,
                    CreatedUtc = DateTime.UtcNow
                };
                await InsertAsync(yearMonthStat);
                return yearMonthStat;
            }
        }

        /// <summary>
        /// Get entity by stat date
        /// </summary>
        /// <param name="storeId">The identifier of store</param>
        /// <param name="year">The value of year of stat</param>
        /// <param name="month">The value of month of stat</param>
        /// <param name="salesId">The identifier of sales</param>
        /// <returns>YearMonthStat</returns>
        public virtual async Task<YearMonthStat> GetPreviousYearMonthStatAsync(int storeId, int year, int month, int salesId = 0)
        {
            // Steps back one calendar month. Month 1 of year Y becomes month 12 of Y-1, and month
            // 5 becomes month 4 of the same year.
            if (month == 1)
            {
                year--;
                month = 12;
            }
            else
            {
                month--;
            }
            var query = from rs in _yearMonthStatRepository.Table
                        where rs.StoreId == storeId && rs.Year == year && rs.Month == month && rs.SalesId == salesId
                        select rs;

            // Unlike GetYearMonthStatAsync, this never creates a header and returns null when the
            // previous month has none.
            return await query.FirstOrDefaultAsync();
        }

        /// <summary>
        /// Get entity list by condition
        /// </summary>
        /// <returns>YearMonthStat</returns>
        public virtual async Task<IList<YearMonthStat>> GetListAsync(int year, int month, int salesId = 0)
        {
            // Not filtered by store. Here salesId 0 means no sales filter, which differs from
            // GetYearMonthStatAsync, where 0 selects only SalesId 0 rows.
            var query = from rs in _yearMonthStatRepository.Table where rs.Year == year && rs.Month == month select rs;

            if (salesId > 0)
            {
                query = query.Where(rs => rs.SalesId == salesId);
            }
            query = query.OrderBy(c => c.Id);
            return await query.ToListAsync();
        }

        /// <summary>
        /// Calculate stat record with already shipped logistics
        /// </summary>
        /// <param name="logistics"></param>
        /// <returns></returns>
        public virtual async Task CalculateStatByShippedAsync(Logistics logistics, string operateType = "")
        {
            if (logistics is null)
            {
                return;
            }
            // LoadingDate must have a value; reading Value on an empty nullable throws
            // InvalidOperationException before any header is touched.
            var loadingDate = logistics.LoadingDate!.Value;
            // The headers chosen belong to the current local month, not the loading month;
            // loadingDate.Month is only passed on as originalMonth.
            var year = DateTime.Now.Year;
            var month = DateTime.Now.Month;

            var stores = await _storeService.GetAllStoresAsync();

            YearMonthStat yearMonthStat;

            // The contract supplies UserinfoId, used as the sales id of the headers, and
            // CustomerId, used as the record's assoId.
            var contract = await _contractService.GetEntityByIdAsync(logistics.ContractId);
            var taskList = new List<YearMonthStat>();

            // With N stores, the list ends up holding 2N + 2 headers: store id 0 and each store,
            // each paired with sales id 0 and with the contract's user.
            yearMonthStat = await GetYearMonthStatAsync(0, year, month, 0);
            taskList.Add(yearMonthStat);

            yearMonthStat =await GetYearMonthStatAsync(0, year, month,  contract.UserinfoId);
            taskList.Add(yearMonthStat);

            foreach (var store in stores)
            {
                yearMonthStat = await GetYearMonthStatAsync(store.Id, year, month, 0);
                taskList.Add(yearMonthStat);

                yearMonthStat = await GetYearMonthStatAsync(store.Id, year, month, contract.UserinfoId);
                taskList.Add(yearMonthStat);
            }

#pragma warning disable CS4014
            _ = Task.Run(async () =>
            {
                try
                {
                    await ExecuteUpdateTaskAsync(taskList, contract, loadingDate.Month);
                }
                catch (Exception ex)
                {
                    await _logger.ErrorAsync($"发货操作后统计报表更新错误，logisticsId：{logistics.Id}", ex);
                }
            });
#pragma warning restore CS4014
        }

        /// <summary>
        /// Calculate stat record with payment
        /// </summary>
        /// <param name="currentAccount"></param>
        /// <param name="operateType"></param>
        /// <returns></returns>
        public virtual async Task CalculateStatByPaymentAsync(CurrentAccount currentAccount, string operateType = "")
        {
            if (currentAccount is null)
            {
                return;
            }
            // Uses UTC here, while the shipped path uses local DateTime.Now. Each iteration only
            // finds or creates the store's header for sales id 0; no records are written.
            var now = DateTime.UtcNow;
            var stores = await _storeService.GetAllStoresAsync();


            foreach (var store in stores)
            {
                var yearMonthStat = await GetYearMonthStatAsync(store.Id, now.Year, now.Month, 0);
            }
        }

        #endregion

        #region utilities

        /// <summary>
        /// Execute update statistics record
        /// </summary>
        /// <param name="yearMonthStatList"></param>
        /// <param name="contract"></param>
        /// <param name="originalMonth"></param>
        /// <returns></returns>
        private async Task ExecuteUpdateTaskAsync(List<YearMonthStat> yearMonthStatList, Contract contract, int originalMonth)
        {
            // Sorts by year, then month. OrderBy is stable, so headers sharing a month, as all
            // those built by CalculateStatByShippedAsync do, keep their insertion order.
            yearMonthStatList = yearMonthStatList.OrderBy(x => x.Year).ThenBy(x => x.Month).ToList();

            foreach (var yearMonthStat in yearMonthStatList)
            {
                // Headers marked Complete are skipped and left unchanged; nothing in this class
                // sets Complete to true.
                if (!yearMonthStat.Complete)
                {
                    await UpdateYearMonthStatRecordAsync(yearMonthStat, contract, originalMonth);
                    yearMonthStat.LastModifiedUtc = DateTime.UtcNow;
                    await UpdateAsync(yearMonthStat);
                }
            }
        }

        /// <summary>
        /// Update statistics record
        /// </summary>
        /// <param name="yearMonthStat"></param>
        private async Task UpdateYearMonthStatRecordAsync(YearMonthStat yearMonthStat, Contract contract, int originalMonth)
        {
            var currentMonth = DateTime.Now.Month;

            // The pair returned by CommonHelper.GetDateTimeRange for the header's year and month
            // bounds both the loading and the payment queries below.
            var (startDate, endDate) = CommonHelper.GetDateTimeRange(yearMonthStat.Year, yearMonthStat.Month);

            // Looked up with the same store and sales id, so each header chains only to its own
            // predecessor. Null when that month was never created.
            var previousYearMonthStat = await GetPreviousYearMonthStatAsync(yearMonthStat.StoreId, yearMonthStat.Year, yearMonthStat.Month, yearMonthStat.SalesId);

            // Every record written here is keyed by the "Customer" stat type and the contract's
            // customer id.
            var statType = "Customer";
            var assoId = contract.CustomerId;
            var key = "";
            var value = default(decimal);

            var previousEndingReceivable = default(decimal);
            if (previousYearMonthStat != null)
            {
                var previousYearMonthStatRecordList = (await _yearMonthStatRecordService.GetListAsync(previousYearMonthStat.Id, statType)).ToList();
                // Key.Equals is an ordinal, case-sensitive match. If either the previous header or
                // this record is missing, the opening balance falls back to 0.
                var previousYearMonthStatRecord = previousYearMonthStatRecordList.Find(m => m.AssoId == assoId && m.Key.Equals("Ending_Receivable"));
                previousEndingReceivable = previousYearMonthStatRecord?.Value ?? default(decimal);
            }

            // Shipped value for this store, month, sales id and customer; the literal 0 is passed
            // as given.
            var loadingAmount = await _logisticsContainerProductService.GetLoadingAmountAsync(yearMonthStat.StoreId, startDate, endDate, yearMonthStat.SalesId, 0, contract.CustomerId);
            var currenctAccountList = await _currentAccountService.GetPagedListAsync(startDate: startDate, endDate: endDate, customerId: contract.CustomerId, salesIds: new int[] { yearMonthStat.SalesId });
            // Received amount is the sum of Money × Rate over the payments found in the month
            // range for this customer and sales id.
            var receivedAmount = currenctAccountList.Sum(ca => ca.Money * ca.Rate);

            // The key spelling is matched exactly by any reader, so it must stay as written. The
            // opening balance equals the previous month's closing balance.
            key = "Begining_Receivable";
            value = previousEndingReceivable;
            // InsertOrUpdateAsync inserts a record when none exists and otherwise updates it only
            // if the value changed.
            await _yearMonthStatRecordService.InsertOrUpdateAsync(yearMonthStat.Id, statType, assoId, key, value);

            key = "Ending_Receivable";
            // Example: previous ending 1000, loading 500.456 and received 200 give
            // Math.Round(300.456, 2) = 300.46, so the ending value is 1300.46. Decimal Math.Round
            // defaults to banker's rounding, so an exact midpoint such as 0.125 becomes 0.12.
            value = previousEndingReceivable + Math.Round(loadingAmount - receivedAmount, 2);
            await _yearMonthStatRecordService.InsertOrUpdateAsync(yearMonthStat.Id, statType, assoId, key, value);
        }

        #endregion
    }
}
