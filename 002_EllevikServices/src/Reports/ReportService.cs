/*
 * Computes shipment and receivable figures for a store and salesperson filter and stores them as
 * ReceivableStat rows. Three query methods share one logistics filter and total shipped quantity,
 * shipped cost and shipped contract value. That filter drops deleted or void records, keeps sail
 * times inside an inclusive window, and requires a status id above 90 and CosignStatus above 0;
 * storeId 0 means every store and a null salesIds means every salesperson. GetContractListAsync is
 * a separate filtered contract lookup. The two recalculation methods combine those totals with the
 * injected contract, order, current-account and mapping services and fold per-contract loops into
 * running sums. They then insert a new ReceivableStat when receivableStatId is 0 or overwrite the
 * existing one.
 */
using LinqToDB;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Reports;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data;
using Ellevik.Services.Contracts;
using Ellevik.Services.Finance;
using Ellevik.Services.Orders;

namespace Ellevik.Services.Reports;

/// <summary>
/// Report service
/// </summary>
public class ReportService : IReportService
{
    #region Fields
    /// <summary>
    /// rep_Customer仓储
    /// </summary>
    private readonly IRepository<Customer> _customerRepository;

    /// <summary>
    /// rep_Contract仓储
    /// </summary>
    private readonly IRepository<Contract> _contractRepository;

    /// <summary>
    /// rep_Order仓储
    /// </summary>
    private readonly IRepository<Order> _orderRepository;

    /// <summary>
    /// rep_OrderProduct仓储
    /// </summary>
    private readonly IRepository<OrderProduct> _orderProductRepository;

    /// <summary>
    /// rep_Logistics仓储
    /// </summary>
    private readonly IRepository<Logistics> _logisticsRepository;

    /// <summary>
    /// rep_LogisticsContainerProduct仓储
    /// </summary>
    private readonly IRepository<LogisticsContainerProduct> _logisticsContainerProductRepository;

    /// <summary>
    /// 合同服务接口
    /// </summary>
    private readonly IContractService _contractService;

    /// <summary>
    /// 订单服务接口
    /// </summary>
    private readonly IOrderService _orderService;

    /// <summary>
    /// 采购产品服务接口
    /// </summary>
    private readonly IOrderProductService _orderProductService;

    /// <summary>
    /// 流水帐服务接口
    /// </summary>
    private readonly ICurrentAccountService _currentAccountService;

    /// <summary>
    /// 回款统计服务接口
    /// </summary>
    private readonly IReceivableStatService _receivableStatService;

    /// <summary>
    /// 合同-流水账服务接口
    /// </summary>
    private readonly IContractCurrentAccountService _contractCurrentAccountMappingService;
    #endregion

    #region Ctor
    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="customerRepository">rep_Customer仓储</param>
    /// <param name="contractRepository">rep_Contract仓储</param>
    /// <param name="orderRepository">rep_Order仓储</param>
    /// <param name="orderProductRepository">rep_OrderProduct仓储</param>
    /// <param name="logisticsRepository">rep_Logistics仓储</param>
    /// <param name="logisticsContainerProductRepository">rep_LogisticsContainerProduct仓储</param>
    /// <param name="contractService">合同服务接口</param>
    /// <param name="orderService">订单服务接口</param>
    /// <param name="orderProductService">采购产品服务接口</param>
    /// <param name="currentAccountService">流水帐服务接口</param>
    /// <param name="receivableStatService">回款统计服务接口</param>
    /// <param name="contractCurrentAccountMappingService">合同-流水账服务接口</param>
    public ReportService(IRepository<Customer> customerRepository,
        IRepository<Contract> contractRepository,
        IRepository<Order> orderRepository,
        IRepository<OrderProduct> orderProductRepository,
        IRepository<Logistics> logisticsRepository,
        IRepository<LogisticsContainerProduct> logisticsContainerProductRepository,
        IContractService contractService,
        IOrderService orderService,
        IOrderProductService orderProductService,
        ICurrentAccountService currentAccountService,
        IReceivableStatService receivableStatService,
        IContractCurrentAccountService contractCurrentAccountMappingService)
    {
        // All twelve dependencies are stored as passed in, with no checks; the six repositories
        // serve the direct queries in this class and the six services serve the two recalculation
        // methods.
        _customerRepository = customerRepository;
        _contractRepository = contractRepository;
        _orderRepository = orderRepository;
        _orderProductRepository = orderProductRepository;
        _logisticsRepository = logisticsRepository;
        _logisticsContainerProductRepository = logisticsContainerProductRepository;
        _contractService = contractService;
        _orderService = orderService;
        _orderProductService = orderProductService;
        _currentAccountService = currentAccountService;
        _receivableStatService = receivableStatService;
        _contractCurrentAccountMappingService = contractCurrentAccountMappingService;
    }
    #endregion

    /// <summary>
    /// 指定时间条件下的出运数量
    /// </summary>
    /// <param name="storeId">门店ID</param>
    /// <param name="salesIds">业务员ID</param>
    /// <param name="loadingStartDateUtc">装柜开船开始时间</param>
    /// <param name="loadingEndDateUtc">装柜开船结束时间</param>
    /// <returns>出运数量</returns>
    public virtual async Task<decimal> GetShippedQuantityAsync(int storeId, int[] salesIds, DateTime loadingStartDateUtc, DateTime loadingEndDateUtc)
    {
        // Each container-product row whose logistics record passes the filter adds the
        // ShippedQuantity of the order product it references. The filter is a correlated Any on
        // the logistics table, tied by l.Id == lcp.LogisticsId, and the whole expression stays
        // IQueryable until SumAsync, so it goes to the database as one query. Passing storeId 0
        // skips the store test and a null salesIds skips the salesperson test; both SailTime
        // bounds are inclusive.
        decimal shippedQuantity = await _logisticsContainerProductRepository.Table
        .Where(lcp => _logisticsRepository.Table.Any(l => !l.Deleted
        && !l.IsVoid
        && l.SailTime != null
        && l.SailTime >= loadingStartDateUtc
        && l.SailTime <= loadingEndDateUtc
        && (storeId == 0 || l.StoreId == storeId)
        && (salesIds == null || salesIds.Contains(l.UserId))
        && l.LogisticsStatusId > 90
        && l.CosignStatus > 0
        && l.Id == lcp.LogisticsId))
        .Join(_orderProductRepository.Table, lcp => lcp.OrderProductId, op => op.Id, (lcp, op) => op.ShippedQuantity).SumAsync(op => op);

        return shippedQuantity;
    }

    /// <summary>
    /// 指定时间条件下的出运成本
    /// </summary>
    /// <param name="storeId">门店ID</param>
    /// <param name="salesIds">业务员ID</param>
    /// <param name="loadingStartDateUtc">装柜开船开始时间</param>
    /// <param name="loadingEndDateUtc">装柜开船结束时间</param>
    /// <returns>出运成本</returns>
    public virtual async Task<decimal> GetShippedCostTotal(int storeId, int[] salesIds, DateTime loadingStartDateUtc, DateTime loadingEndDateUtc)
    {
        // Same filter and join as GetShippedQuantityAsync, but each matching row adds
        // ShippedQuantity * ProductCost of its order product; for example a row with
        // ShippedQuantity 40 and ProductCost 12.5 adds 500. Keep the two filters identical, since
        // the recalculation methods store this cost beside that quantity for the same window.
        decimal shippedCostTotal = await _logisticsContainerProductRepository.Table
        .Where(lcp => _logisticsRepository.Table.Any(l => !l.Deleted
        && !l.IsVoid
        && l.SailTime != null
        && l.SailTime >= loadingStartDateUtc
        && l.SailTime <= loadingEndDateUtc
        && (storeId == 0 || l.StoreId == storeId)
        && (salesIds == null || salesIds.Contains(l.UserId))
        && l.LogisticsStatusId > 90
        && l.CosignStatus > 0
        && l.Id == lcp.LogisticsId))
        .Join(_orderProductRepository.Table, lcp => lcp.OrderProductId, op => op.Id, (lcp, op) => op.ShippedQuantity * op.ProductCost).SumAsync(op => op);

        return shippedCostTotal;
    }

    /// <summary>
    /// 指定时间条件下的出运产品合同价总价
    /// </summary>
    /// <param name="storeId">门店ID</param>
    /// <param name="salesIds">业务员ID</param>
    /// <param name="loadingStartDateUtc">装柜开船开始时间</param>
    /// <param name="loadingEndDateUtc">装柜开船结束时间</param>
    /// <param name="contractId">合同ID</param>
    /// <returns>合同总价</returns>
    public virtual async Task<decimal> GetShippedContractPriceTotal(int storeId, int[] salesIds, DateTime loadingStartDateUtc, DateTime loadingEndDateUtc, int contractId = 0)
    {
        //在指定装柜开船时间范围内的所有装柜计划
        var logisticsList = await _logisticsRepository.Table
            .Where(l => !l.Deleted
                        && !l.IsVoid
                        && l.SailTime != null
                        && l.SailTime >= loadingStartDateUtc
                        && l.SailTime <= loadingEndDateUtc
                        && (storeId == 0 || l.StoreId == storeId)
                        && (salesIds == null || salesIds.Contains(l.UserId))
                        && l.LogisticsStatusId > 90
                        && l.CosignStatus > 0)
            .ToListAsync();

        //不需要查询合计的订单主表ID
        var excludedOrderIds = logisticsList.Where(l => l.CustomerOrderNo.Split(',').Length == 1)
            .Select(l => l.CustomerOrderNo.To<int>())
            .ToList();

        //计算装柜计划中的出运金额
        decimal shippedAmount = logisticsList
                .Join(_contractRepository.Table,
                    l => l.ContractId,
                    c => c.Id,
                    (l, c) => new { l, c })
                .Sum(j => j.l.CABProductTotalMoney / j.l.ExchangeRateRMB * j.c.Rate)
            + await _logisticsContainerProductRepository.Table
                .Where(lcp => logisticsList.Any(l => l.Id == lcp.LogisticsId))
                .Join(_orderProductRepository.Table, lcp => lcp.OrderProductId, op => op.Id, (lcp, op) => new { lcp, op })
                .Where(j => (j.lcp.Quantity != j.op.SalesQuantity && j.op.SalesQuantity > 0) || excludedOrderIds.Contains(j.op.OrderId))
                .SumAsync(j => j.op.SalesQuantity == 0 ? j.op.RMBProductCost : j.op.RMBProductCost / j.op.SalesQuantity * j.lcp.Quantity * j.lcp.Rate);

        //转换为美元
        return shippedAmount;
    }

    /// <summary>
    /// 指定时间条件下的合同列表
    /// </summary>
    /// <param name="storeId">门店ID</param>
    /// <param name="userinfoIds">订单管理员ID</param>
    /// <param name="contractStatusIds">合同状态ID</param>
    /// <param name="searchText">查询关键字</param>
    /// <param name="loadingStartDateUtc">装柜开船开始时间</param>
    /// <param name="loadingEndDateUtc">装柜开船结束时间</param>
    /// <returns>合同列表</returns>
    public virtual async Task<IList<Contract>> GetContractListAsync(int storeId, int[] userinfoIds = null, int[] contractStatusIds = null, string searchText = "", DateTime? loadingStartDateUtc = null, DateTime? loadingEndDateUtc = null)
    {
        // Soft-deleted contracts are always excluded, and storeId 0 turns the store test off so
        // contracts from every store remain. Later filters are added with Where, so they combine
        // with AND and nothing runs until ToListAsync.
        var query = _contractRepository.Table.Where(c => !c.Deleted && (storeId == 0 || c.StoreId == storeId));

        // A null array skips the filter, while an empty array leaves the Contains test with
        // nothing to match, so no contract passes.
        if (userinfoIds != null)
        {
            query = query.Where(c => userinfoIds.Contains(c.UserinfoId));
        }

        // Same null-versus-empty rule as the userinfo filter: null keeps every status, an empty
        // array removes every contract.
        if (contractStatusIds != null)
        {
            query = query.Where(c => contractStatusIds.Contains(c.ContractStatusId));
        }

        // Blank or whitespace-only search text adds no filter and avoids the customer join
        // entirely.
        if (!string.IsNullOrWhiteSpace(searchText))
        {
            // Because this is an inner join, contracts whose customer row is missing or
            // soft-deleted drop out, but only while searching. A contract matches when the text
            // appears in its number, batch or name, or in the customer name. The final Select
            // turns the query back into plain contracts, so the ordering below still applies.
            query = query
                .Join(_customerRepository.Table, c => c.CustomerId, c2 => c2.Id, (c, c2) => new { c, c2 })
                .Where(h => !h.c2.Deleted
                            && (h.c.ContractNo.Contains(searchText)
                                || h.c.ContractBatch.Contains(searchText)
                                || h.c.ContractName.Contains(searchText)
                                || h.c2.CustomerName.Contains(searchText)))
                .Select(h => h.c);
        }

        // Results come newest first by CreatedUtc, and the whole filtered set is loaded with no
        // paging.
        return await query.OrderByDescending(c => c.CreatedUtc).ToListAsync();
    }

    /// <summary>
    /// 重新计算回款数据
    /// </summary>
    /// <param name="receivableStatId">回款id</param>
    /// <param name="year">年</param>
    /// <param name="month">月</param>
    /// <param name="storeId">门店ID</param>
    /// <param name="salesId">业务员ID</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task CalculateReceivableStatAsync(int receivableStatId = 0, int year = 0, int month = 0, int storeId = 0, int salesId = 0)
    {
        // A positive salesId becomes a one-element array; zero or a negative value gives null,
        // which the shipped-figure queries in this class treat as every salesperson.
        var salesIds = salesId > 0 ? new[] { salesId } : null;

        //计算月份上限，当前月份或指定月
        var (startDate, endDate) = CommonHelper.GetDateTimeRange(year, month);
        //统计起始日期固定为2022年1月1日
        startDate = new DateTime(2022, 1, 1);

        // depositAmount and shippedReceivedAmount start at zero and are built up only in the
        // second contract loop further down.
        decimal depositAmount = 0;
        decimal shippedReceivedAmount = 0;
        // This call passes null where CalculateReceivableStatAsync2 passes its start and end dates
        // for the period query, so these rows are not limited to the report window. It and the
        // next call differ only in the argument 1 versus 3.
        var positiveCurrentAccountList = await _currentAccountService.GetPagedListAsync(0, 0, 0, 0, 0, null, null, 0, salesIds, true, 1, "", 0, int.MaxValue, SortType.CreatedOnDesc);//未认领
        // Each row's Money * Rate is rounded to two places before summing, so the total is a sum
        // of rounded figures; Math.Round on decimal rounds halves to even, so 10.125 becomes 10.12
        // and 10.135 becomes 10.14.
        decimal unclaimedAmountSum = positiveCurrentAccountList.Sum(ca => Math.Round(ca.Money * ca.Rate, 2));
        var negativeCurrentAccountList = await _currentAccountService.GetPagedListAsync(0, 0, 0, 0, 0, null, null, 0, salesIds, true, 3, "", 0, int.MaxValue, SortType.CreatedOnDesc);//未分配
        // Uses each row's UnAllotmentAmount rather than Money, converted by Rate and rounded per
        // row the same way.
        decimal unAllotmentAmountSum = negativeCurrentAccountList.Sum(ca => Math.Round(ca.UnAllotmentAmount * ca.Rate, 2));
        // unusedAmount is stored only when storeId is below 2; its two parts are used separately
        // when receivableAmount is adjusted.
        decimal unusedAmount = unclaimedAmountSum + unAllotmentAmountSum;//未使用

        // Value of shipped logistics from the fixed start to endDate. Each sailed logistics record
        // adds CABProductTotalMoney / ExchangeRateRMB * the contract Rate, so ExchangeRateRMB must
        // be nonzero or decimal division throws. Container rows also add RMBProductCost /
        // SalesQuantity * lcp.Quantity * lcp.Rate when their quantity differs from a positive
        // SalesQuantity, or when the order id is the single CustomerOrderNo of a logistics record.
        // Example: cost 1,200, SalesQuantity 100, quantity 40 and rate 0.14 give 67.2; a zero
        // SalesQuantity adds RMBProductCost unchanged.
        decimal shippedContractTotalMoney = await GetShippedContractPriceTotal(storeId, salesIds, startDate, endDate);//已出运合同总额
        // Amount received, from the contract-to-current-account mapping service over the same
        // window; it is subtracted from the shipped total when receivableAmount is formed.
        decimal receivedAmount = await _contractCurrentAccountMappingService.GetContractCurrentAccountTotalMoneyAsync(storeId: storeId, salesIds: salesIds, startDateUtc: startDate, endDateUtc: endDate);//已回款

        //获取所有的完成合同
        var finishedContracts = await _contractService.GetListAsync(storeId: storeId, userinfoIds: salesIds, contractStatusIds: [60], launchStartDateUtc: startDate, launchEndDateUtc: endDate);

        //计算已完成合同的差额
        decimal finishedContractBalance = 0;
        // Finished contracts are those returned for status id 60 in the window; for each, the
        // shipped figure minus the received figure is accumulated and later subtracted from
        // receivableAmount.
        foreach (var finishedContract in finishedContracts)
        {
            //已出运合同总额
            decimal shippedAmount = await GetShippedContractPriceTotal(storeId: storeId, salesIds: salesIds, startDate, endDate, contractId: finishedContract.Id);
            //已回款
            decimal accountAmount = await _contractCurrentAccountMappingService.GetContractCurrentAccountTotalMoneyAsync(storeId: storeId, salesIds: salesIds, startDateUtc: startDate, endDateUtc: endDate, contractId: finishedContract.Id);
            // Each contract's difference is rounded to two places before it is added; for example
            // 1,000.004 - 999.999 = 0.005 rounds to 0.00 because halves go to the even digit.
            finishedContractBalance += Math.Round(shippedAmount - accountAmount, 2);
        }

        //计算预支订金,如果出运已完成，但预支金额尚未到账，则从预支订金中减去尾款
        //获取所有的进行中且出运商品大于零的合同
        var contractList = await _contractService.GetUnfinishedListAsync(storeId: storeId, userinfoIds: salesIds, launchEndDateUtc: endDate);

        //计算进行中合同的差额
        decimal differentialMoney = 0;
        // Unfinished contracts up to endDate, with no start bound; a contract adds to
        // differentialMoney only when money has been received and every counted order has reached
        // the CompletedProductionCollectingAndAwaitingProductAllocation status.
        foreach (var contract in contractList)
        {
            // Contracts with zero or negative ReceivedAmount are skipped and add nothing.
            if (contract.ReceivedAmount > 0)
            {
                //先查询合同下的商品订单主表
                var orderList = (await _orderService.GetListByContractIdAsync(contract.Id)).ToList();

                // flag starts true and is cleared by any counted order below the required status;
                // a contract with no counted orders keeps flag true.
                bool flag = true;
                // Orders with ProductCategoryId 5 are left out of the check, so their status never
                // blocks the contract. The loop does not stop at the first failing order, and
                // later orders cannot set flag back to true.
                foreach (var order in orderList.FindAll(o => o.ProductCategoryId != 5))
                {
                    if (order.OrderStatus < OrderStatus.CompletedProductionCollectingAndAwaitingProductAllocation) { flag = false; }
                }

                if (flag)
                {
                    // The full received amount is converted by the contract Rate and rounded, e.g.
                    // ReceivedAmount 2,000 at Rate 7.1 adds 14,200.00. differentialMoney is then
                    // added to receivableAmount. For storeId 0 the unallocated sum is taken off,
                    // and the unclaimed sum too when salesIds is also null.
                    differentialMoney += Math.Round((contract.ReceivedAmount - 0) * contract.Rate, 2);
                }
            }
        }

        //计算出运未到账
        //订数已到账
        decimal receivableAmount = shippedContractTotalMoney - receivedAmount - finishedContractBalance + differentialMoney;


        //当统计门店为所有时，需要减去所有业务员未分配流水
        if (storeId == 0)
        {
            //流水帐余额等于未分配与未使用金额之和
            //代表未使用金额必定大于未分配金额
            receivableAmount -= unAllotmentAmountSum;
        }

        //当统计门店、业务员为所有时，需要减去所有门店业务员的未认领流水
        if (storeId == 0 && salesIds == null)
        {
            //流水帐余额等于未分配与未使用金额之和
            //代表未使用金额必定大于未分配金额
            receivableAmount -= unclaimedAmountSum;
        }

        //取得时间范围内涉及合同的金额
        var contractAmountList = (await _contractService.GetListAsync(storeId: storeId, userinfoIds: salesIds, contractStatusIds: null, launchStartDateUtc: startDate, launchEndDateUtc: endDate)).ToList();

        //计算合同统计
        decimal contractTotalMoney = contractAmountList.Sum(c => c.TotalMoney * c.Rate);
        // Shipped quantity and shipped cost use the same fixed start and endDate as
        // shippedContractTotalMoney, so all three are taken from the same filtered logistics
        // records.
        decimal shippedQuantity = await GetShippedQuantityAsync(storeId: storeId, salesIds: salesIds, loadingStartDateUtc: startDate, loadingEndDateUtc: endDate);
        decimal shippedCostTotal = await GetShippedCostTotal(storeId: storeId, salesIds: salesIds, loadingStartDateUtc: startDate, loadingEndDateUtc: endDate);

        //取得时间范围内进行中的合同
        contractAmountList = (await _contractService.GetUnfinishedListAsync(storeId: storeId, userinfoIds: salesIds, launchEndDateUtc: endDate)).ToList();
        // The unfinished contracts are fetched again with the same arguments; each one adds either
        // an advance deposit or an amount still due, never both, to the running totals.
        foreach (var contract in contractAmountList)
        {
            //先查询合同下的商品订单主表
            var orderList = (await _orderService.GetListByContractIdAsync(contract.Id)).ToList();
            // Same completion check as the earlier loop: flag stays true only if no order outside
            // ProductCategoryId 5 is below
            // CompletedProductionCollectingAndAwaitingProductAllocation.
            bool flag = true;
            foreach (var order in orderList.FindAll(o => o.ProductCategoryId != 5))
            {
                if (order.OrderStatus < OrderStatus.CompletedProductionCollectingAndAwaitingProductAllocation) { flag = false; }
            }

            decimal advancedDeposit = 0;
            decimal contractReceivedAmount = 0;//合同待回款
            // While any counted order is still below that status, received money is weighed
            // against the value already shipped at DiscountPrice.
            if (!flag)
            {
                //查询合同下的采购商品
                var orderProductList = (await _orderProductService.GetListByContractIdAsync(contract.Id, false)).ToList();
                // Shipped value in the contract's own currency; for example order products with 40
                // and 0 shipped at DiscountPrice 80 give 3,200.
                decimal shippedTotal = orderProductList.Sum(op =>
                                 op.ShippedQuantity * op.DiscountPrice);

                // With ReceivedAmount 5,000 against 3,200 shipped, the extra 1,800 counts as
                // deposit; with 2,000 received, the missing 1,200 counts as due. Equal amounts
                // give a zero deposit and nothing due.
                if (contract.ReceivedAmount >= shippedTotal)
                {
                    advancedDeposit = contract.ReceivedAmount - shippedTotal;//预收订金
                }
                else
                {
                    contractReceivedAmount = shippedTotal - contract.ReceivedAmount;//合同待回款
                }
            }
            else
            {
                // Once every counted order has reached the status, only a negative ReceivedAmount
                // leaves anything due, as its magnitude: -300 gives 300, and zero or positive
                // amounts give 0.
                contractReceivedAmount = contract.ReceivedAmount < 0 ? 0 - contract.ReceivedAmount : 0;
            }

            // Both figures are converted with the contract Rate and rounded to two places per
            // contract before being added, so the totals are sums of rounded values.
            depositAmount += Math.Round(advancedDeposit * contract.Rate, 2);
            shippedReceivedAmount += Math.Round(contractReceivedAmount * contract.Rate, 2);
        }

        //写入或更新表
        if (receivableStatId == 0)
        {
            //构造报表
            var stat = new ReceivableStat
            {
                Year = year,
                Month = month,
                SalesId = salesId,
                StoreId = storeId,
                ContractTotalMoney = contractTotalMoney,
                ReceivedAmount = receivedAmount,
                ShippedQuantity = (int)shippedQuantity,
                TotalCost = shippedCostTotal,
                UnusedAmount = storeId < 2 ? unusedAmount : 0,
                UnclaimedAmount = storeId < 2 ? unclaimedAmountSum : 0,
                UnAllotmentAmount = storeId < 2 ? unAllotmentAmountSum : 0,
                UncommittedAmount = 0,
                ShippedContractTotalMoney = shippedContractTotalMoney,
                ShippedReceivedAmount = shippedReceivedAmount,
                DepositAmount = depositAmount,
                ReceivableAmount = receivableAmount,
                Editable = true,
                LastModifiedUtc = DateTime.UtcNow,
                CreatedUtc = DateTime.UtcNow
            };
            // A new row takes salesId exactly as passed and is marked Editable, with both
            // timestamps read from DateTime.UtcNow. The unused, unclaimed and unallocated amounts
            // are kept only when storeId is below 2; for any higher store id they are stored as
            // zero.
            await _receivableStatService.InsertAsync(stat);
        }
        else
        {
            //更新
            var stat = await _receivableStatService.GetEntityByIdAsync(receivableStatId);
            stat.Year = year;
            stat.Month = month;
            // Gives salesId back when it is positive and 0 otherwise, so a row recalculated with a
            // negative salesId is stored with 0 here.
            stat.SalesId = salesIds == null ? 0 : salesIds[0];
            stat.StoreId = storeId;
            stat.ContractTotalMoney = contractTotalMoney;
            stat.ReceivedAmount = receivedAmount;
            // The explicit decimal-to-int cast truncates toward zero, so 12.9 is stored as 12; a
            // total outside int range throws OverflowException.
            stat.ShippedQuantity = (int)shippedQuantity;
            stat.TotalCost = shippedCostTotal;
            // These current-position figures are refreshed only when the requested year and month
            // equal the present local month from DateTime.Now; for other months the stored values
            // stay as they were, while the fields after this block are always overwritten.
            if (year == DateTime.Now.Year)
            {
                if (month == DateTime.Now.Month)
                {
                    stat.UnusedAmount = storeId < 2 ? unusedAmount : 0;
                    stat.UnclaimedAmount = storeId < 2 ? unclaimedAmountSum : 0;
                    stat.UnAllotmentAmount = storeId < 2 ? unAllotmentAmountSum : 0;
                    stat.UncommittedAmount = 0;
                    stat.ShippedReceivedAmount = shippedReceivedAmount;
                    stat.DepositAmount = depositAmount;
                }
            }
            // Rewritten on every recalculation, whatever the period.
            stat.ShippedContractTotalMoney = shippedContractTotalMoney;
            stat.ReceivableAmount = receivableAmount;
            stat.LastModifiedUtc = DateTime.UtcNow;
            await _receivableStatService.UpdateAsync(stat);
        }
    }

    /// <summary>
    /// 重新计算回款数据2
    /// </summary>
    /// <param name="receivableStatId">回款id</param>
    /// <param name="year">年</param>
    /// <param name="month">月</param>
    /// <param name="storeId">门店ID</param>
    /// <param name="salesId">业务员ID</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task CalculateReceivableStatAsync2(int receivableStatId = 0, int year = 0, int month = 0, int storeId = 0, int salesId = 0)
    {
        // Same salesIds rule as the first method; here the window from GetDateTimeRange is used as
        // returned, with no fixed start, so the period totals cover only the requested range.
        var salesIds = salesId > 0 ? new[] { salesId } : null;

        //计算月份上限，当前月份或指定月
        var (startDate, endDate) = CommonHelper.GetDateTimeRange(year, month);

        decimal depositAmount = 0;
        decimal shippedReceivedAmount = 0;

        //取得时间范围内涉及合同的金额
        var contractAmountList = (await _contractService.GetListAsync(storeId: storeId, userinfoIds: salesIds, contractStatusIds: null, launchStartDateUtc: startDate, launchEndDateUtc: endDate)).ToList();

        //计算合同金额
        decimal contractTotalMoney = contractAmountList.Sum(c => c.TotalMoney * c.Rate);

        //取得时间范围内流水帐的金额
        var currentAccountAmountList = (await _currentAccountService.GetPagedListAsync(0, 0, 0, 0, 0, startDate, endDate, 0, salesIds, true, 0, "", 0, int.MaxValue, SortType.CreatedOnDesc))
            .ToList();
        //计算流水帐金额
        decimal receivedAmount = currentAccountAmountList.Sum(ca => ca.Money * ca.Rate);

        //取得时间范围内的已出运数量
        decimal shippedQuantity = await GetShippedQuantityAsync(storeId, salesIds, startDate, endDate);

        //取得时间范围内的已出运成本
        decimal shippedCostTotal = await GetShippedCostTotal(storeId, salesIds, startDate, endDate);

        //取得未分配的流水总和:待认领
        var positiveCurrentAccountList = await _currentAccountService.GetPagedListAsync(0, 0, 0, 0, 0, null, null, 0, salesIds, true, 1, "", 0, int.MaxValue, SortType.CreatedOnDesc);//未认领
        // As in the first method, unclaimed rows are fetched without the period dates and each
        // Money * Rate is rounded before summing, unlike receivedAmount above, which is summed
        // unrounded.
        decimal unclaimedAmountSum = positiveCurrentAccountList.Sum(ca => Math.Round(ca.Money * ca.Rate, 2));

        //取得未分配的流水总和:待分配
        var negativeCurrentAccountList = await _currentAccountService.GetPagedListAsync(0, 0, 0, 0, 0, null, null, 0, salesIds, true, 3, "", 0, int.MaxValue, SortType.CreatedOnDesc);//未分配
        // Unallocated rows sum UnAllotmentAmount * Rate, rounded per row; for storeId 0 this sum
        // is subtracted from receivableAmount below.
        decimal unAllotmentAmountSum = negativeCurrentAccountList.Sum(ca => Math.Round(ca.UnAllotmentAmount * ca.Rate, 2));

        //未使用金额
        decimal unusedAmount = unclaimedAmountSum + unAllotmentAmountSum;

        //已出运合同总额
        decimal shippedContractTotalMoney = await GetShippedContractPriceTotal(storeId, salesIds, startDate, endDate);

        //计算预支订金,如果出运已完成，但预支金额尚未到账，则从预支订金中减去尾款
        //获取所有的进行中且出运商品大于零的合同
        contractAmountList = (await _contractService.GetUnfinishedListAsync(storeId: storeId, userinfoIds: salesIds, launchEndDateUtc: endDate)).ToList();
        // Unfinished contracts up to endDate; each adds a deposit or an amount due, never both,
        // and those two totals alone produce receivableAmount.
        foreach (var contract in contractAmountList)
        {
            //先查询合同下的商品订单主表
            var orderList = (await _orderService.GetListByContractIdAsync(contract.Id)).ToList();
            // Same completion rule as in CalculateReceivableStatAsync: any order outside
            // ProductCategoryId 5 below CompletedProductionCollectingAndAwaitingProductAllocation
            // clears flag.
            bool flag = true;
            foreach (var order in orderList.FindAll(o => o.ProductCategoryId != 5))
            {
                if (order.OrderStatus < OrderStatus.CompletedProductionCollectingAndAwaitingProductAllocation) { flag = false; }
            }

            decimal advancedDeposit = 0;
            decimal contractReceivedAmount = 0;//合同待回款
            // For a contract still in production, the amount due comes from the shipped share of
            // ordered cost rather than from the shipped value at DiscountPrice used in the first
            // method.
            if (!flag)
            {
                //查询合同下的采购商品
                var orderProductList = (await _orderProductService.GetListByContractIdAsync(contract.Id, false)).ToList();
                // Shipped cost: ShippedQuantity * ProductCost summed over the contract's order
                // products.
                decimal sum1 = orderProductList.Sum(op =>
                                 op.ShippedQuantity * op.ProductCost);

                // With nothing shipped, all money received counts as deposit, including a zero or
                // negative ReceivedAmount, which then leaves depositAmount unchanged or lowers it.
                if (sum1 == 0)
                {
                    advancedDeposit = contract.ReceivedAmount;
                }
                else
                {
                    // Ordered cost, SalesQuantity * ProductCost; the division below relies on this
                    // being nonzero whenever sum1 is.
                    decimal sum2 = orderProductList.Sum(op =>
                                 op.SalesQuantity * op.ProductCost);
                    // This is the shipped share of ordered cost, rounded to 2 places; for example,
                    // 3,000 / 12,000 gives 0.25. That share of the contract total is due.
                    decimal rate = Math.Round(sum1 / sum2, 2);
                    // The due share of the contract total, e.g. TotalMoney 50,000 at rate 0.25
                    // gives 12,500.00.
                    decimal test = Math.Round(contract.TotalMoney * rate, 2);
                    // With 10,000 received, 2,500 is still due; with 15,000 received, 2,500
                    // becomes deposit; when the two are equal this branch records 0 due.
                    if (test >= contract.ReceivedAmount)
                    {
                        contractReceivedAmount = test - contract.ReceivedAmount;//合同待回款
                    }
                    else
                    {
                        advancedDeposit = contract.ReceivedAmount - test;//预收订金
                    }
                }
            }
            else
            {
                // Same rule as the first method: with every counted order past the status, only a
                // negative ReceivedAmount leaves its magnitude due.
                contractReceivedAmount = contract.ReceivedAmount < 0 ? 0 - contract.ReceivedAmount : 0;
            }

            // Per-contract conversion by Rate and rounding to two places, then accumulation into
            // the two totals used just below.
            depositAmount += Math.Round(advancedDeposit * contract.Rate, 2);
            shippedReceivedAmount += Math.Round(contractReceivedAmount * contract.Rate, 2);
        }

        //计算回款金额
        decimal receivableAmount;
        //当统计门店及业务员为所有时，应减去未认领及未分配
        if (salesId == 0)
        {
            // With salesId 0 and storeId 0, unclaimed and unallocated money is also removed:
            // 10,000 due, 2,000 deposit and 1,500 unused give 6,500; any other store gives 8,000.
            receivableAmount = (storeId == 0) ? shippedReceivedAmount - depositAmount - unusedAmount : shippedReceivedAmount - depositAmount;
        }
        //当统计门店或业务员时，应减去未分配
        else
        {
            // For a nonzero salesId with storeId 0 only the unallocated sum is removed, e.g.
            // 10,000 due, 2,000 deposit and 600 unallocated give 7,400; other stores give 8,000.
            receivableAmount = (storeId == 0) ? shippedReceivedAmount - depositAmount - unAllotmentAmountSum : shippedReceivedAmount - depositAmount;
        }

        //写入或更新表
        if (receivableStatId == 0)
        {
            //构造报表
            var stat = new ReceivableStat
            {
                Year = year,
                Month = month,
                SalesId = salesId,
                StoreId = storeId,
                ContractTotalMoney = contractTotalMoney,
                ReceivedAmount = receivedAmount,
                ShippedQuantity = (int)shippedQuantity,
                TotalCost = shippedCostTotal,
                UnusedAmount = storeId < 2 ? unusedAmount : 0,
                UnclaimedAmount = storeId < 2 ? unclaimedAmountSum : 0,
                UnAllotmentAmount = storeId < 2 ? unAllotmentAmountSum : 0,
                UncommittedAmount = 0,
                ShippedContractTotalMoney = shippedContractTotalMoney,
                ShippedReceivedAmount = shippedReceivedAmount,
                DepositAmount = depositAmount,
                ReceivableAmount = receivableAmount,
                Editable = true,
                LastModifiedUtc = DateTime.UtcNow,
                CreatedUtc = DateTime.UtcNow
            };
            // The inserted row is built the same way as in CalculateReceivableStatAsync, but its
            // receivableAmount comes from the deposit-and-due formula above.
            await _receivableStatService.InsertAsync(stat);
        }
        else
        {
            //更新
            var stat = await _receivableStatService.GetEntityByIdAsync(receivableStatId);
            // Unlike the first method, every figure, including the current-position ones, is
            // overwritten whatever the row's year and month.
            stat.Year = year;
            stat.Month = month;
            // A positive salesId is kept, otherwise 0 is stored.
            stat.SalesId = salesIds == null ? 0 : salesIds[0];
            stat.StoreId = storeId;
            stat.ContractTotalMoney = contractTotalMoney;
            stat.ReceivedAmount = receivedAmount;
            // Truncating cast; a total outside int range throws OverflowException.
            stat.ShippedQuantity = (int)shippedQuantity;
            stat.TotalCost = shippedCostTotal;
            stat.UnusedAmount = storeId < 2 ? unusedAmount : 0;
            stat.UnclaimedAmount = storeId < 2 ? unclaimedAmountSum : 0;
            stat.UnAllotmentAmount = storeId < 2 ? unAllotmentAmountSum : 0;
            stat.UncommittedAmount = 0;
            stat.ShippedContractTotalMoney = shippedContractTotalMoney;
            stat.ShippedReceivedAmount = shippedReceivedAmount;
            stat.DepositAmount = depositAmount;
            stat.ReceivableAmount = receivableAmount;
            stat.LastModifiedUtc = DateTime.UtcNow;
            await _receivableStatService.UpdateAsync(stat);
        }
    }
}
