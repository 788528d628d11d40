/*
 * Stores and queries contracts and recalculates the money figures kept on them and on their order
 * products and settlement rows. Every query starts from the contract repository's table, narrows
 * it with optional filters, and materializes it at the end. Most filtered queries drop contracts
 * whose Deleted flag is set, but the id, guid and last-of-year lookups do not. The Calculate
 * methods read orders, discounts, charges, current-account mappings and freight records through
 * the injected services, then write their results back through the repositories. The audit methods
 * move a contract and its Submitted orders between states together.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data;
using Ellevik.Services.Finance;
using Ellevik.Services.Localization;
using Ellevik.Services.Orders;
using Ellevik.Services.Products;
using Ellevik.Services.Shipments;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Linq.Expressions;

namespace Ellevik.Services.Contracts
{
    /// <summary>
    /// Contract service
    /// </summary>
    public partial class ContractService : IContractService
    {
        #region Fields

        private readonly IRepository<Contract> _contractRepository;
        /// <summary>
        /// Used only as the join target when a search text must also match the customer name.
        /// </summary>
        private readonly IRepository<Customer> _customerRepository;
        /// <summary>
        /// Used only by CalculateOrderMoneyAsync, which keeps a single settlement row per contract.
        /// </summary>
        private readonly IRepository<ContractSettlement> _contractSettlementRepository;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IOrderService _orderService;
        private readonly IOrderProductService _orderProductService;
        private readonly IContractDiscountService _contractDiscountService;
        private readonly IContractChargeService _contractChargeService;
        private readonly IContractCurrentAccountService _contractCurrentAccountMappingService;
        private readonly ICurrentAccountService _currentAccountService;
        private readonly IPaymentService _paymentService;
        private readonly ILogisticsFreightForwarderMappingService _logisticsFreightForwarderMappingService;
        private readonly ILocalizationService _localizationService;

        #endregion

        #region Ctor

        public ContractService(IRepository<Contract> contractRepository,
            IRepository<Customer> customerRepository,
            IRepository<ContractSettlement> contractSettlementRepository,
            IProductCategoryService productCategoryService,
            IOrderService orderService,
            IOrderProductService orderProductService,
            IContractDiscountService contractDiscountService,
            IContractChargeService contractChargeService,
            IContractCurrentAccountService contractCurrentAccountMappingService,
            ICurrentAccountService currentAccountService,
            IPaymentService paymentService,
            ILogisticsFreightForwarderMappingService logisticsFreightForwarderMappingService,
            ILocalizationService localizationService)
        {
            _contractRepository = contractRepository;
            _customerRepository = customerRepository;
            _contractSettlementRepository = contractSettlementRepository;
            _productCategoryService = productCategoryService;
            _orderService = orderService;
            _orderProductService = orderProductService;
            _contractDiscountService = contractDiscountService;
            _contractChargeService = contractChargeService;
            _contractCurrentAccountMappingService = contractCurrentAccountMappingService;
            _currentAccountService = currentAccountService;
            _paymentService = paymentService;
            _logisticsFreightForwarderMappingService = logisticsFreightForwarderMappingService;
            _localizationService = localizationService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inserts a contract
        /// </summary>
        /// <param name="entity">Contract</param>
        public virtual async Task InsertAsync(Contract entity)
        {
            // A new contract is always saved active and not deleted, and both timestamps are set
            // here to the current UTC time, whatever the caller put in them.
            entity.Active = true;
            entity.Deleted = false;
            entity.ModifiedUtc = DateTime.UtcNow;
            entity.CreatedUtc = DateTime.UtcNow;

            await _contractRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Updates the contract
        /// </summary>
        /// <param name="entity">Contract</param>
        public virtual async Task UpdateAsync(Contract entity)
        {
            // ModifiedUtc is not touched here, so the default ModifiedUtc ordering in the paged
            // list only reflects an update if the caller set that field.
            await _contractRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Deleting a contract 
        /// </summary>
        /// <param name="entity">Contract</param>
        public virtual async Task DeleteAsync(Contract entity)
        {
            await _contractRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// Gets a contract
        /// </summary>
        /// <param name="id">Contract identifier</param>
        /// <returns>Contract</returns>
        public virtual async Task<Contract> GetEntityByIdAsync(int id)
        {
            return await _contractRepository.GetByIdAsync(id, cache => null);
        }

        /// <summary>
        /// Gets a contract by guid
        /// </summary>
        /// <param name="contractGuid">Contract guid</param>
        /// <returns>Contract</returns>
        public virtual async Task<Contract> GetContractByGuidAsync(Guid contractGuid)
        {
            // An empty guid returns null without a query. This lookup does not filter on Deleted,
            // so it can return a deleted contract.
            if (contractGuid == Guid.Empty)
            {
                return null;
            }

            var contract = await _contractRepository.Table.Where(c => 
                c.Gid == contractGuid).FirstOrDefaultAsync();

            return contract;
        }

        /// <summary>
        /// Gets a contract by the contract no
        /// </summary>
        /// <param name="contractNo">Contract no</param>
        /// <returns>Contract</returns>
        public virtual async Task<Contract> GetContractByContractNoAsync(string contractNo)
        {
            // If several non-deleted contracts share a number, the one with the lowest Id is
            // returned; null is returned when none match.
            var entity = await _contractRepository.Table
                .Where(c => c.ContractNo.Equals(contractNo))
                .Where(m => !m.Deleted)
                .OrderBy(c => c.Id)
                .FirstOrDefaultAsync();

            return entity;
        }

        /// <summary>
        /// 通过合同批次号获取合同信息
        /// </summary>
        /// <param name="contractBatch">合同批次号</param>
        /// <returns>Contract</returns>
        public virtual async Task<Contract> GetContractByContractBatchAsync(string contractBatch)
        {
            // Same rule as the contract number lookup: the lowest-Id non-deleted match, or null.
            var entity = await _contractRepository.Table
                .Where(c => c.ContractBatch.Equals(contractBatch))
                .Where(m => !m.Deleted)
                .OrderBy(c => c.Id)
                .FirstOrDefaultAsync();

            return entity;
        }

        /// <summary>
        /// Gets all contracts
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page Size</param>
        /// <returns>PagedList<Contract></returns>
        public virtual async Task<IPagedList<Contract>> GetPagedListAsync(int[] userinfoIds,
            int[] contractStatusIds = null,
            string searchText = "",
            DateTime? launchStartDateUtc = null,
            DateTime? launchEndDateUtc = null,
            DateTime? finishStartDateUtc = null,
            DateTime? finishEndDateUtc = null,
            int pageIndex = 0,
            int pageSize = int.MaxValue,
            bool showHidden = false,
            bool? clearingStatus = null,
            SortType sortType = SortType.ModifiedOnDes,
            int customerId = 0)
        {
            var contracts = _contractRepository.Table.Where(c => !c.Deleted);

            // A customerId of zero or below means no customer filter.
            if (customerId > 0)
            {
                contracts = contracts.Where(c => c.CustomerId == customerId);
            }

            // A null array skips this filter, while an empty array matches nothing.
            if (userinfoIds is not null)
            {
                contracts = contracts.Where(c => userinfoIds.Contains(c.UserinfoId));
            }

            if (contractStatusIds is not null)
            {
                contracts = contracts.Where(m => contractStatusIds.Contains(m.ContractStatusId));
            }

            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // The inner join with customers means that, during a search, contracts whose
                // customer is deleted or missing are dropped even if their own number, batch or
                // name matches.
                contracts = contracts.Join(_customerRepository.Table, c => c.CustomerId, c2 => c2.Id, (c, c2) => new { c, c2 })
                    .Where(c => !c.c2.Deleted &&
                    (c.c.ContractNo.Contains(searchText) ||
                    c.c.ContractBatch.Contains(searchText) ||
                    c.c.ContractName.Contains(searchText) ||
                    c.c2.CustomerName.Contains(searchText))).Select(c => c.c);
            }

            if (launchStartDateUtc.HasValue)
            {
                // The launch bounds apply to ExecutionStartDateUtc and both are inclusive.
                contracts = contracts.Where(c => c.ExecutionStartDateUtc >= launchStartDateUtc);
            }

            if (launchEndDateUtc.HasValue)
            {
                contracts = contracts.Where(c => c.ExecutionStartDateUtc <= launchEndDateUtc);
            }

            if (finishStartDateUtc.HasValue)
            {
                // The finish range is half-open: the start is inclusive and the end is exclusive,
                // so passing the next day's midnight as the end covers a whole last day.
                contracts = contracts.Where(c => c.CompletionDateUtc >= finishStartDateUtc);
            }

            if (finishEndDateUtc.HasValue)
            {
                contracts = contracts.Where(c => c.CompletionDateUtc < finishEndDateUtc);
            }

            // 对账状态
            if (clearingStatus.HasValue)
            {
                contracts = contracts.Where(c => c.Clearing == clearingStatus.Value);
            }

            // The parameter's default, ModifiedOnDes, is not one of the named cases, so it falls
            // to the discard arm and sorts by ModifiedUtc descending, the same as Default.
            contracts = sortType switch
            {
                SortType.Default => contracts.OrderByDescending(c => c.ModifiedUtc),
                SortType.IdAsc => contracts.OrderBy(c => c.Id),
                SortType.IdDesc => contracts.OrderByDescending(c => c.Id),
                SortType.CreatedOnAsc => contracts.OrderBy(c => c.CreatedUtc),
                SortType.CreatedOnDesc => contracts.OrderByDescending(c => c.CreatedUtc),
                SortType.ExecutionStartDateAsc => contracts.OrderBy(c => c.ExecutionStartDateUtc),
                SortType.LaunchDateDESC => contracts.OrderByDescending(c => c.ExecutionStartDateUtc),
                _ => contracts.OrderByDescending(c => c.ModifiedUtc),
            };

            var pagedList = await contracts.ToPagedListAsync(pageIndex, pageSize, false);

            return pagedList;
        }

        /// <summary>
        /// Gets contracts of a customer
        /// </summary>
        /// <param name="customerId">Customer identifier</param>
        /// <returns>Contract</returns>
        public virtual async Task<IPagedList<Contract>> GetPagedListAsync(int customerId = 0,
            string searchText = "",
            DateTime? startDateUtc = null,
            DateTime? endDateUtc = null,
            int pageIndex = 0,
            int pageSize = int.MaxValue,
            bool showHidden = false,
            int[] userinfoIds = null)
        {
            // This overload is a narrower form of the one above. It filters by customer
            // unconditionally, and it sorts by creation time.
            var contracts = _contractRepository.Table.Where(c => !c.Deleted);

            // Always applied, so the default customerId of zero matches only contracts stored with
            // CustomerId 0.
            contracts = contracts.Where(c => c.CustomerId == customerId);

            if (userinfoIds is not null)
            {
                contracts = contracts.Where(c => userinfoIds.Contains(c.UserinfoId));
            }

            if (!string.IsNullOrWhiteSpace(searchText))
            {
                contracts = contracts.Join(_customerRepository.Table, c => c.CustomerId, c2 => c2.Id,
                    (c, c2) => new { c, c2 })
                    .Where(c => !c.c2.Deleted && (c.c.ContractNo.Contains(searchText)
                    || c.c.ContractBatch.Contains(searchText)
                    || c.c.ContractName.Contains(searchText)
                    || c.c2.CustomerName.Contains(searchText)))
                    .Select(c => c.c);
            }

            // The completion-date range is applied only when both bounds are given. It uses an
            // inclusive start and an exclusive end, and a single bound is ignored.
            if (startDateUtc is not null &&
                endDateUtc is not null)
            {
                contracts = contracts.Where(c => c.CompletionDateUtc >= startDateUtc
                    && c.CompletionDateUtc < endDateUtc);
            }

            // ThenByDescending on Id gives a stable order when several contracts share a
            // CreatedUtc, so pages do not overlap.
            contracts = contracts.OrderByDescending(c => c.CreatedUtc).ThenByDescending(c => c.Id);

            var pagedList = await contracts.ToPagedListAsync(pageIndex, pageSize, false);

            return pagedList;
        }

        /// <summary>
        /// Gets contracts
        /// </summary>
        /// <returns>Contract</returns>
        public virtual async Task<IList<Contract>> GetListAsync(int storeId = 0,
            int[] userinfoIds = null,
            int[] contractStatusIds = null,
            DateTime? launchStartDateUtc = null,
            DateTime? launchEndDateUtc = null,
            DateTime? finishStartDateUtc = null,
            DateTime? finishEndDateUtc = null,
            int customerId = 0,
            bool? clearingStatus = null)
        {
            // Uses the same filters and bound rules as the paged list plus a store filter, but it
            // has no text search and always orders by Id descending.
            var contracts = _contractRepository.Table.Where(c => !c.Deleted);

            if (storeId > 0)
            {
                contracts = contracts.Where(c => c.StoreId == storeId);
            }

            if (userinfoIds is not null)
            {
                contracts = contracts.Where(c => userinfoIds.Contains(c.UserinfoId));
            }

            if (contractStatusIds is not null)
            {
                contracts = contracts.Where(m => contractStatusIds.Contains(m.ContractStatusId));
            }

            if (launchStartDateUtc.HasValue)
            {
                contracts = contracts.Where(c => c.ExecutionStartDateUtc >= launchStartDateUtc);
            }

            if (launchEndDateUtc.HasValue)
            {
                contracts = contracts.Where(c => c.ExecutionStartDateUtc <= launchEndDateUtc);
            }

            if (finishStartDateUtc.HasValue)
            {
                contracts = contracts.Where(c => c.CompletionDateUtc >= finishStartDateUtc);
            }

            if (finishEndDateUtc.HasValue)
            {
                contracts = contracts.Where(c => c.CompletionDateUtc < finishEndDateUtc);
            }

            if (customerId > 0)
            {
                contracts = contracts.Where(c => c.CustomerId == customerId);
            }

            // 对账状态
            if (clearingStatus.HasValue)
            {
                contracts = contracts.Where(c => c.Clearing == clearingStatus.Value);
            }

            contracts = contracts.OrderByDescending(c => c.Id);

            return await contracts.ToListAsync();
        }

        /// <summary>
        /// Gets unfinished contracts
        /// </summary>
        /// <returns>Contract</returns>
        public virtual async Task<IList<Contract>> GetUnfinishedListAsync(int storeId = 0,
            int[] userinfoIds = null,
            DateTime? launchEndDateUtc = null)
        {
            // Keeps only contracts whose status id is below 60. The launch end bound is inclusive,
            // and the result has no explicit order.
            var q = _contractRepository.Table.Where(c => !c.Deleted).Where(c => c.ContractStatusId < 60);

            if (storeId > 0)
            {
                q = q.Where(c => c.StoreId == storeId);
            }

            if (userinfoIds is not null)
            {
                q = q.Where(c => userinfoIds.Contains(c.UserinfoId));
            }

            if (launchEndDateUtc.HasValue)
            {
                q = q.Where(c => c.ExecutionStartDateUtc <= launchEndDateUtc);
            }

            return await q.ToListAsync();
        }

        /// <summary>
        /// 根据客户ID查询合同列表
        /// </summary>
        /// <param name="customerId">客户ID</param>
        /// <param name="onlyProgress">false获取所有合同列表,ture获取已审核已完结合同列表</param>
        /// <returns>合同列表</returns>
        public virtual async Task<IList<Contract>> GetListByCustomerIdAsync(int customerId, bool onlyProgress = false)
        {
            var list = _contractRepository.Table
                .Where(m => !m.Deleted)
                .Where(c => c.CustomerId == customerId);

            // When onlyProgress is set, only status ids 30 and 40 are kept.
            if (onlyProgress)
            {
                list = list.Where(c => c.ContractStatusId == 30
                || c.ContractStatusId == 40);
            }

            list = list.OrderByDescending(c => c.CreatedUtc);

            return await list.ToListAsync();
        }

        /// <summary>
        /// 通过客户ID获取分拨合同列表
        /// </summary>
        /// <param name="customerId">客户ID</param>
        /// <returns>合同列表</returns>
        public virtual async Task<IList<Contract>> GetAllotmentListByCustomerIdAsync(int customerId, int[] contractIds, bool completedAllotment)
        {
            // A null id list becomes empty, so the Contains checks below stay valid and simply
            // match nothing.
            contractIds ??= Array.Empty<int>();

            var list = _contractRepository.Table
                .Where(c => c.CustomerId == customerId)
                .Where(c => !c.Deleted);

            // With completedAllotment, only the listed ids of this customer are returned.
            // Otherwise, contracts with status 30 or 40 are returned plus the listed ids, whatever
            // their status.
            list = completedAllotment ? list.Where(c => contractIds.Contains(c.Id))
                    : list.Where(c => c.ContractStatusId == 30 || c.ContractStatusId == 40 || contractIds.Contains(c.Id));

            list = list.OrderByDescending(c => c.CreatedUtc);

            return await list.ToListAsync();
        }


        /// <summary>
        /// 获取所采购客户的统计列表
        /// </summary>
        /// <param name="customerIds">客户ID</param>
        /// <returns>合同列表</returns>
        public virtual async Task<IList<Contract>> GetListForReportAsync(int[] customerIds, DateTime? startDate, DateTime? endDate)
        {
            // A null customer list returns an empty list without querying.
            if (customerIds is null)
            {
                return new List<Contract>();
            }

            // Only status id 60 is kept, and both completion-date bounds are inclusive here,
            // unlike the exclusive end used by the list queries.
            return await _contractRepository.Table.Where(c => customerIds.Contains(c.CustomerId))
                .Where(c => !c.Deleted)
                .Where(c => c.ContractStatusId == 60)
                .Where(c => c.CompletionDateUtc >= startDate && c.CompletionDateUtc <= endDate)
                .OrderBy(c => c.Id)
                .ToListAsync();
        }

        /// <summary>
        /// 计算合同总金额
        /// </summary>
        /// <param name="contractId">合同ID</param>
        public virtual async Task CalculateTotalMoneyAsync(int contractId)
        {
            // A missing contract leaves everything unchanged.
            var contractRecord = await GetEntityByIdAsync(contractId);

            if (contractRecord is null) return;

            var list = await _orderService.GetListByContractIdAsync(contractId);
            // TotalMoney is the sum of the order totals minus the contract's discounts. For
            // example, orders of 1000 and 500 with one discount of 100 give 1400.
            var sumOrderTotalMoney = list.Sum(c => c.OrderTotalMoney);

            var discount = (await _contractDiscountService.GetListAsync(contractRecord.Id)).Sum(c => c.DiscountMoney);

            var totalMoney = sumOrderTotalMoney - discount;

            contractRecord.TotalMoney = totalMoney;

            await _contractRepository.UpdateAsync(contractRecord);
        }

        /// <summary>
        /// 计算合同保险价格
        /// </summary>
        /// <param name="contractId">合同ID</param>
        public virtual async Task CalculateFreightPremiumAsync(int contractId)
        {
            // Only the contract is resaved here; the payment list that is fetched does not change
            // any of its fields.
            var contractRecord = await _contractRepository.GetByIdAsync(contractId);
            if (contractRecord is null) return;
            _ = await _paymentService.GetListByContractIdAsync(contractId, false);
            await UpdateAsync(contractRecord);
        }

        /// <summary>
        /// 计算合同客户实收金额
        /// </summary>
        /// <param name="contractId">合同ID</param>
        public virtual async Task CalculateTotalReceivedAmountAsync(int contractId)
        {
            var contractRecord = await _contractRepository.GetByIdAsync(contractId);

            // ReceivedAmount is rebuilt from zero on each call from the mappings, so it replaces
            // the stored value rather than adding to it.
            var contractCurrentAccountMappings = await _contractCurrentAccountMappingService.GetListByContractIdAsync(contractId);

            decimal totalReceivedAmount = 0;

            foreach (var item in contractCurrentAccountMappings)
            {
                var currentAccount = await _currentAccountService.GetEntityByIdAsync(item.CurrentAccountId);

                //如币种一样，就是收款金额，如果不一样，计算出收款金额

                if (contractRecord.CurrencyId == currentAccount.CurrencyId)
                {
                    // Same currency: the mapped money counts as is.
                    totalReceivedAmount += item.Money;
                }
                else
                {
                    // A different currency is converted through both rates. For example, 100 at
                    // mapping rate 7 with a contract rate of 1 adds 700.
                    totalReceivedAmount += item.Money * item.Rate / contractRecord.Rate;
                }
            }

            contractRecord.ReceivedAmount = totalReceivedAmount;

            await UpdateAsync(contractRecord);
        }

        /// <summary>
        /// 统计合同订单费用（包含产品费用、费用、货代费用）
        /// </summary>
        /// <param name="contractId"></param>
        /// <returns></returns>
        public virtual async Task CalculateOrderMoneyAsync(int contractId)
        {
            var contractRecord = await _contractRepository.GetByIdAsync(contractId);

            if (contractRecord is null) return;

            var orderList = await _orderService.GetListByContractIdAsync(contractRecord.Id);
            var orderFilterList = orderList.ToList();

            var productCategoryList = await _productCategoryService.GetListByContractIdAsync(contractRecord.Id);
            var LogisticsFreightForwarders = await _logisticsFreightForwarderMappingService.GetListByContractIdAsync(contractRecord.Id);

            // Uses ReceivedAmount as stored on the contract, which
            // CalculateTotalReceivedAmountAsync writes, so the profit figures reflect receipts
            // only as of that method's last run.
            var receivedMoney = contractRecord.ReceivedAmount;

            // Orders in product category 5 are kept out of the cost base and summed separately as
            // giftCostMoney. Both amounts are still subtracted from the profit.
            var totalCostMoney = orderFilterList.FindAll(o => o.ProductCategoryId != 5).Sum(o => o.OrderTotalCostMoney);

            var giftCostMoney = orderFilterList.FindAll(o => o.ProductCategoryId == 5).Sum(o => o.OrderTotalCostMoney);

            var ContractChargeList = (await _contractChargeService.GetListAsync(contractRecord.Id)).ToList();

            // Expense charges count positive and income charges negative. Each charge is first
            // multiplied by its own rate, then the net is divided by the contract rate and rounded
            // to 2 places.
            var contractChargeTotal = ContractChargeList.FindAll(cc => !cc.IsIncome).Sum(cc => cc.ChargeMoney * cc.Rate) -
                ContractChargeList.FindAll(cc => cc.IsIncome).Sum(cc => cc.ChargeMoney * cc.Rate);

            contractChargeTotal = Math.Round(contractChargeTotal / contractRecord.Rate, 2);

            // Freight and premium are added as they are, while telex release and other costs are
            // multiplied by the inland rate. The sum is then converted with the contract rate,
            // like the charges.
            var logisticsTotalCharge = LogisticsFreightForwarders.Sum(lff => lff.Freight + lff.Premium + lff.TelexRelease * lff.RateOfInland + lff.Other * lff.RateOfInland);

            logisticsTotalCharge = Math.Round(logisticsTotalCharge / contractRecord.Rate, 2);

            // For example, received 12000, cost 10000, gift 0, charges 500 and logistics 500 give
            // a profit of 1000.
            var profitTotal = receivedMoney - totalCostMoney - giftCostMoney - contractChargeTotal - logisticsTotalCharge;

            // The profit rate is a percentage of the non-gift cost, rounded to 2 places, and it is
            // 0 when that cost is not positive. Continuing the example: 1000 × 100 / 10000 =
            // 10.00.
            var profitRate = totalCostMoney > 0 ? Math.Round(profitTotal * 100 / totalCostMoney, 2) : 0;

            await UpdateAsync(contractRecord);

            var salesCommissions = 0m;

            foreach (var productCategory in productCategoryList)
            {
                var sumOrderCost = orderFilterList.FindAll(o => o.ProductCategoryId == productCategory.Id).Sum(o => o.OrderTotalCostMoney); ;

                // The share is this category's order cost over the non-gift total, and it is 0
                // when that total is zero.
                var occupyPer = totalCostMoney == 0 ? 0 : sumOrderCost / totalCostMoney;

                // occupyMoney is the category's share of the receipts left after gifts, charges
                // and logistics. For example, a share of 0.4 of 11000 is 4400.
                var occupyMoney = (receivedMoney - giftCostMoney - contractChargeTotal - logisticsTotalCharge) * occupyPer;

                // Above 10 percent, the commission is 2% of occupyMoney. From 5 to 10 percent
                // inclusive, it is 10% of the category's share of the profit, so the example gives
                // 1000 × 0.4 × 0.1 = 40. Below 5 percent, it is 0.5% of occupyMoney.
                if (profitRate > 10)
                {
                    salesCommissions += occupyMoney * (decimal)0.02;
                }
                else if (profitRate >= 5 && profitRate <= 10)
                {
                    salesCommissions += profitTotal * occupyPer * (decimal)0.1;
                }
                else
                {
                    salesCommissions += occupyMoney * (decimal)0.005;
                }
            }

            // One settlement row per contract holds its profit, profit rate and sales commissions.
            var settlement = await _contractSettlementRepository.Table.FirstOrDefaultAsync(cs => cs.ContractId == contractRecord.Id)
                ?? new ContractSettlement { ContractId = contractRecord.Id };
            settlement.Profit = profitTotal;
            settlement.ProfitRate = profitRate;
            settlement.SalesCommissions = Math.Round(salesCommissions, 2);
            // A settlement with Id 0 was just created above and is inserted, while one found in
            // the table is updated in place.
            if (settlement.Id == 0)
                await _contractSettlementRepository.InsertAsync(settlement);
            else
                await _contractSettlementRepository.UpdateAsync(settlement);
        }

        /// <summary>
        /// Gets the last contract created this year
        /// </summary>
        /// <returns>Contract</returns>
        public virtual async Task<Contract> GetLastContractAsync()
        {
            // The start of the year is built from the local clock's year but compared with
            // CreatedUtc. The query ignores the Deleted flag and returns the contract with the
            // highest Id created since then, or null.
            var thisYear = DateTime.Parse(DateTime.Now.ToString("yyyy") + "-1-1");

            var last = await _contractRepository.Table
                .Where(c => c.CreatedUtc >= thisYear)
                .OrderByDescending(c => c.Id)
                .FirstOrDefaultAsync();

            return last;
        }

        /// <summary>
        /// Gets contract store ID
        /// </summary>
        /// <param name="contractId">Contract ID</param>
        /// <returns>Store ID</returns>
        public virtual async Task<int> GetContractStoreIdAsync(int contractId)
        {
            var record = await _contractRepository.GetByIdAsync(contractId);
            // The store defaults to 1, and the batch text picks the store. The 'M' check runs
            // last, so a batch containing both 'C' and 'M' yields 3.
            var StoreId = 1;
            if (record.ContractBatch.Contains('C'))
            {
                StoreId = 2;
            }

            if (record.ContractBatch.Contains('M'))
            {
                StoreId = 3;
            }

            return StoreId;
        }

        /// <summary>
        /// Auditing pass
        /// </summary>
        /// <param name="contractId">Contract ID</param>
        /// <returns>Result</returns>
        public virtual async Task<bool> AuditingPassAsync(int contractId)
        {
            var contractRecord = await _contractRepository.GetByIdAsync(contractId);

            // Only an Auditing contract can be approved. A missing contract or any other status
            // returns false and changes nothing.
            if (contractRecord is not null && contractRecord.ContractStatus == ContractStatus.Auditing)
            {
                // The contract is saved before its orders, so a failure while updating the orders
                // leaves the contract already Approved.
                contractRecord.ContractStatus = ContractStatus.Approved;

                await _contractRepository.UpdateAsync(contractRecord);

                // Only orders still Submitted are moved to Executing, and orders in other states
                // are left as they are.
                var list = (await _orderService.GetListByContractIdAsync(contractRecord.Id)).ToList().FindAll(c => c.OrderStatus == OrderStatus.Submitted);
                // The status id is set directly on the loaded orders, and they are then saved in
                // one batch call. The method returns true even when no order was Submitted.
                list.ForEach(m => m.OrderStatusId = (int)OrderStatus.Executing);

                await _orderService.UpdateAsync(list);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Auditing no pass
        /// </summary>
        /// <param name="contractId">Contract ID</param>
        /// <returns>Result</returns>
        public virtual async Task<bool> AuditingNoPassAsync(int contractId)
        {
            var contractRecord = await _contractRepository.GetByIdAsync(contractId);

            // Only an Auditing contract can be rejected, and only its Submitted orders follow it
            // to Enquiry.
            if (contractRecord is not null && contractRecord.ContractStatus == ContractStatus.Auditing)
            {
                contractRecord.ContractStatus = ContractStatus.Draft;

                await _contractRepository.UpdateAsync(contractRecord);

                var list = (await _orderService.GetListByContractIdAsync(contractRecord.Id)).ToList().FindAll(c => c.OrderStatus == OrderStatus.Submitted);
                // Rejected orders go back to Enquiry while the contract goes back to Draft.
                list.ForEach(m => m.OrderStatusId = (int)OrderStatus.Enquiry);

                await _orderService.UpdateAsync(list);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the contract Completed whatever its current status. It optionally stamps the
        /// completion date with the current UTC time, saves the contract, and then completes each
        /// of its orders one call at a time. It always returns true.
        /// </summary>
        public virtual async Task<bool> CompletedContractAsync(int contractId, bool updateCompletedDate = true)
        {
            var contractRecord = await _contractRepository.GetByIdAsync(contractId);

            var orderList = await _orderService.GetListByContractIdAsync(contractRecord.Id);

            contractRecord.ContractStatus = ContractStatus.Completed;

            if (updateCompletedDate)
                contractRecord.CompletionDateUtc = DateTime.UtcNow;

            await UpdateAsync(contractRecord);

            foreach (var order in orderList)
            {
                await _orderService.CompletedOrderAsync(order.Id);
            }

            return true;
        }

        /// <summary>
        /// 计算合同的折扣价(添加到合同产品表)
        /// </summary>
        /// <param name="contractId">合同ID</param>
        public virtual async Task<bool> CalculateDiscountPriceAsync(int contractId)
        {
            var contractRecord = await _contractRepository.GetByIdAsync(contractId);

            var orderProductList = await _orderProductService.GetListByContractIdAsync(contractId, false);
            var totalContractPrice = orderProductList.Sum(op => op.ContractPrice * op.SalesQuantity);

            var discount = (await _contractDiscountService.GetListAsync(contractRecord.Id)).Sum(c => c.DiscountMoney);

            var totalCost = orderProductList.Sum(op => op.ProductCost * op.SalesQuantity);

            // With a zero total cost there are no weights, so false is returned and no product is
            // changed.
            if (totalCost == 0)
                return false;

            decimal discountCalculatedWeight = 1;

            foreach (var op in orderProductList)
            {
                // The weight is one unit's cost over the whole contract cost, which counts
                // quantities. For example, lines costing 10 × 2 and 20 × 1 give a total of 40 and
                // weights of 0.25 and 0.5. A discount of 40 then takes 10 and 20 off the
                // respective contract unit prices.
                discountCalculatedWeight = op.ProductCost / totalCost;

                // Rounded to 6 decimal places and saved to DiscountPrice; ContractPrice itself is
                // left unchanged.
                op.DiscountPrice = Math.Round(op.ContractPrice - (discount * discountCalculatedWeight), 6);
            }

            await _orderProductService.UpdateAsync(orderProductList);

            return true;
        }

        //以中间订单的合同单价基础上增减
        public virtual async Task<bool> CalculateDiscountPriceAsync2(int contractId)
        {
            var contractRecord = await _contractRepository.GetByIdAsync(contractId);

            var orderProductList = await _orderProductService.GetListByContractIdAsync(contractId, false);
            var totalContractPrice = orderProductList.Sum(op => op.ContractPrice * op.SalesQuantity);

            var discount = 0;

            var totalCost = orderProductList.Sum(op => op.ProductCost * op.SalesQuantity);

            // Returns false without saving when the summed cost is zero, just as in
            // CalculateDiscountPriceAsync.
            if (totalCost == 0)
                return false;

            decimal discountCalculatedWeight = 1;

            foreach (var op in orderProductList)
            {
                discountCalculatedWeight = op.ProductCost / totalCost;

                // Rounds each DiscountPrice to 6 decimal places from its ContractPrice, and then
                // saves all products in one batch.
                op.DiscountPrice = Math.Round(op.ContractPrice + (discount * discountCalculatedWeight), 6);
            }

            await _orderProductService.UpdateAsync(orderProductList);

            return true;
        }

        /// <summary>
        /// 获取综合排序类型下拉列表
        /// </summary>
        /// <returns>综合排序类型下拉列表</returns>
        public virtual async Task<IEnumerable<SelectListItem>> GetSortTypeSelectListAsync()
        {
            // Offers only two sort choices, Default and CreatedOnDesc. Each value is the enum's
            // integer as text, so the posted value can be cast back to SortType for
            // GetPagedListAsync.
            var items = new List<SelectListItem>(2)
                {
                    new() { Text = await _localizationService.GetResourceAsync("common.sorttype.default"), Value = ((int)SortType.Default).ToString() },
                    new() { Text = await _localizationService.GetResourceAsync("common.sorttype.createdTimeDes"), Value = ((int)SortType.CreatedOnDesc).ToString() }
                };

            return items;
        }

        #endregion
    }
}
