/*
 * Fills a caller-supplied ReceivableReportDetailModel in place with a monthly receivable detail
 * report and returns it. The requested month becomes a start and end date pair. Four groups are
 * then filled, with the service argument 0 feeding AllStore, 1 Store_dq, 2 Store_lx and 3
 * Store_ml. Each group gets totals from monthly receivable records, sales order lines and shipment
 * loading lines, and one set of current-account receipt totals is written on the model itself.
 * Money is formatted with the default currency code except the four per-currency receipt figures,
 * and each service call is awaited before the next starts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework;
using Ellevik.Api.Models.Reports;
using Ellevik.Core;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Finance;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Api.Factories.Reports
{
    /// <summary>
    /// Represents the report model factory implementation
    /// </summary>
    public partial class ReportModelFactory : IReportModelFactory
    {
        
        /// <summary>
        /// 获取应收账款详情报表数据。
        /// </summary>
        /// <param name="model"> 筛选条件参数</param>
        public virtual async Task<ReceivableReportDetailModel> PrepareReceivableReportDetailModelAsync(ReceivableReportDetailModel model)
        {
            // The salesperson filter takes two shapes: this nullable array goes to the list
            // queries that take several ids (GetSalesListAsync and GetPagedListAsync), and the raw
            // model.SalesId goes to every other call. SalesId 15 becomes { 15 }, while SalesId 0
            // or below becomes null.
            var salesIds = model.SalesId > 0 ? new[] { model.SalesId } : null as int[];
            // GetDateTimeRange returns a tuple whose start and end bound the given Year and Month.
            // The same two values go to every order, loading and account query below, so those
            // sections cover one period. The monthly records are queried by Year and Month
            // directly instead.
            var dates = CommonHelper.GetDateTimeRange(model.Year, model.Month);
            var startDate = dates.start;
            var endDate = dates.end;

            // Fetched once, and its CurrencyCode labels every MoneyToString call except the four
            // per-currency receipt totals at the end, which use fixed symbols. If this returns
            // null, the first currency.CurrencyCode access throws before any field is filled.
            var currency = await _currencyService.GetDefaultCurrencyAsync();

            #region 各区域期初、当期、期末应收款合计

            // Each call returns the monthly records of one group (first argument 0 to 3) for the
            // chosen year, month and salesperson. ToList materialises them so that the six Sum
            // passes below read a list already in memory.
            var all_monthlyRecords = (await _customerMonthlyRecordService.GetList2Async(0, model.Year, model.Month, model.SalesId)).ToList();
            var dq_monthlyRecords = (await _customerMonthlyRecordService.GetList2Async(1, model.Year, model.Month, model.SalesId)).ToList();
            var lx_monthlyRecords = (await _customerMonthlyRecordService.GetList2Async(2, model.Year, model.Month, model.SalesId)).ToList();
            var ml_monthlyRecords = (await _customerMonthlyRecordService.GetList2Async(3, model.Year, model.Month, model.SalesId)).ToList();

            // Each total is a plain Sum over one field, so an empty record list gives zero and the
            // field is still filled with a formatted zero rather than left unset. The same six
            // fields are repeated for every group, and a field added to one block needs adding to
            // the other three to keep the groups aligned.
            model.AllStore.BeginingReceivableSum = all_monthlyRecords.Sum(cmr => cmr.BeginingReceivable).MoneyToString(true, currency.CurrencyCode);
            model.AllStore.ShippedContractTotalMoneySum = all_monthlyRecords.Sum(cmr => cmr.ShippedContractTotalMoney).MoneyToString(true, currency.CurrencyCode);
            model.AllStore.ReceivedAmountSum = all_monthlyRecords.Sum(cmr => cmr.ReceivedAmount).MoneyToString(true, currency.CurrencyCode);
            model.AllStore.ReceivableFreightSum = all_monthlyRecords.Sum(cmr => cmr.ReceivableFreight).MoneyToString(true, currency.CurrencyCode);
            model.AllStore.CompleteDifferenceSum = all_monthlyRecords.Sum(cmr => cmr.CompleteDifference).MoneyToString(true, currency.CurrencyCode);
            model.AllStore.EndingReceivableSum = all_monthlyRecords.Sum(cmr => cmr.EndingReceivable).MoneyToString(true, currency.CurrencyCode);

            // Group 1 block: every sum reads dq_monthlyRecords and writes Store_dq, and the list
            // and its target must stay paired.
            model.Store_dq.BeginingReceivableSum = dq_monthlyRecords.Sum(cmr => cmr.BeginingReceivable).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.ShippedContractTotalMoneySum = dq_monthlyRecords.Sum(cmr => cmr.ShippedContractTotalMoney).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.ReceivedAmountSum = dq_monthlyRecords.Sum(cmr => cmr.ReceivedAmount).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.ReceivableFreightSum = dq_monthlyRecords.Sum(cmr => cmr.ReceivableFreight).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.CompleteDifferenceSum = dq_monthlyRecords.Sum(cmr => cmr.CompleteDifference).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.EndingReceivableSum = dq_monthlyRecords.Sum(cmr => cmr.EndingReceivable).MoneyToString(true, currency.CurrencyCode);

            // Group 2 block, reading lx_monthlyRecords into Store_lx.
            model.Store_lx.BeginingReceivableSum = lx_monthlyRecords.Sum(cmr => cmr.BeginingReceivable).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedContractTotalMoneySum = lx_monthlyRecords.Sum(cmr => cmr.ShippedContractTotalMoney).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ReceivedAmountSum = lx_monthlyRecords.Sum(cmr => cmr.ReceivedAmount).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ReceivableFreightSum = lx_monthlyRecords.Sum(cmr => cmr.ReceivableFreight).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.CompleteDifferenceSum = lx_monthlyRecords.Sum(cmr => cmr.CompleteDifference).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.EndingReceivableSum = lx_monthlyRecords.Sum(cmr => cmr.EndingReceivable).MoneyToString(true, currency.CurrencyCode);

            // Group 3 block, reading ml_monthlyRecords into Store_ml.
            model.Store_ml.BeginingReceivableSum = ml_monthlyRecords.Sum(cmr => cmr.BeginingReceivable).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedContractTotalMoneySum = ml_monthlyRecords.Sum(cmr => cmr.ShippedContractTotalMoney).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ReceivedAmountSum = ml_monthlyRecords.Sum(cmr => cmr.ReceivedAmount).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ReceivableFreightSum = ml_monthlyRecords.Sum(cmr => cmr.ReceivableFreight).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.CompleteDifferenceSum = ml_monthlyRecords.Sum(cmr => cmr.CompleteDifference).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.EndingReceivableSum = ml_monthlyRecords.Sum(cmr => cmr.EndingReceivable).MoneyToString(true, currency.CurrencyCode);

            #endregion

            #region 各区域销售订单合计

            // Order lines for group 0 in the report range are requested as page 0 with page size
            // int.MaxValue, so a single page holds every match. This result is not turned into a
            // list because it is only summed once. The group blocks below call ToList because they
            // use List.FindAll.
            var all_orderP = await _orderProductService.GetSalesListAsync(0, startDate, endDate, salesIds, 0, int.MaxValue);
            // The quantity total is stored as the summed number, unlike the category quantities
            // below, which are stored as formatted strings.
            model.AllStore.OrderQuantity = all_orderP.Sum(op => op.SalesQuantity);
            // The amount comes from a separate service call, not from the lines above. Category
            // argument 0 stands where the blocks below pass a ProductCategoryEnum value, and this
            // call takes model.SalesId rather than salesIds.
            model.AllStore.OrderAmount = (await _orderProductService.GetSalesOrderAmountAsync(0, startDate, endDate, 0, model.SalesId)).MoneyToString(true, currency.CurrencyCode);

            // ToList is needed here because FindAll, used for the category quantities, is a
            // List<T> method.
            var dq_orderP = (await _orderProductService.GetSalesListAsync(1, startDate, endDate, salesIds, 0, int.MaxValue)).ToList();
            model.Store_dq.OrderQuantity = dq_orderP.Sum(op => op.SalesQuantity);
            // Category quantities are filtered in memory by ProductCategoryId from the list
            // already fetched, so they add no queries. "#0.##" prints at least one integer digit
            // and at most two decimals with no trailing zeros: a sum of 0 gives "0", 12.50 gives
            // "12.5" and 3.456 gives "3.46". Group 1 fills only the two external categories, so
            // lines of any other category count toward OrderQuantity but toward no category field.
            model.Store_dq.OrderQuantityCategory.ExternalNewenergy = dq_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Externalnewenergy).Sum(op => op.SalesQuantity).ToString("#0.##");
            model.Store_dq.OrderQuantityCategory.ExternalLithiumBattery = dq_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Externallithiumbattery).Sum(op => op.SalesQuantity).ToString("#0.##");
            // Unlike the quantities, order amounts are fetched per category with one service call
            // each, so every category field here costs its own query.
            model.Store_dq.OrderAmount = (await _orderProductService.GetSalesOrderAmountAsync(1, startDate, endDate, 0, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.OrderAmountCategory.ExternalNewenergy = (await _orderProductService.GetSalesOrderAmountAsync(1, startDate, endDate, (int)ProductCategoryEnum.Externalnewenergy, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.OrderAmountCategory.ExternalLithiumBattery = (await _orderProductService.GetSalesOrderAmountAsync(1, startDate, endDate, (int)ProductCategoryEnum.Externallithiumbattery, model.SalesId)).MoneyToString(true, currency.CurrencyCode);

            // Group 2 fills five categories. Its category quantities add up to OrderQuantity only
            // when every line has one of these five ProductCategoryId values.
            var lx_orderP = (await _orderProductService.GetSalesListAsync(2, startDate, endDate, salesIds, 0, int.MaxValue)).ToList();
            model.Store_lx.OrderQuantity = lx_orderP.Sum(op => op.SalesQuantity);
            model.Store_lx.OrderQuantityCategory.Carbattery = lx_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Carbattery).Sum(op => op.SalesQuantity).ToString("#0.##");
            model.Store_lx.OrderQuantityCategory.Newenergy = lx_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Newenergy).Sum(op => op.SalesQuantity).ToString("#0.##");
            model.Store_lx.OrderQuantityCategory.Lithiumbattery = lx_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Lithiumbattery).Sum(op => op.SalesQuantity).ToString("#0.##");
            model.Store_lx.OrderQuantityCategory.ExternalNewenergy = lx_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Externalnewenergy).Sum(op => op.SalesQuantity).ToString("#0.##");
            model.Store_lx.OrderQuantityCategory.ExternalLithiumBattery = lx_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Externallithiumbattery).Sum(op => op.SalesQuantity).ToString("#0.##");
            // The total uses category 0, followed by one call per category, in the same pattern as
            // group 1 but over five categories.
            model.Store_lx.OrderAmount = (await _orderProductService.GetSalesOrderAmountAsync(2, startDate, endDate, 0, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.OrderAmountCategory.Carbattery = (await _orderProductService.GetSalesOrderAmountAsync(2, startDate, endDate, (int)ProductCategoryEnum.Carbattery, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.OrderAmountCategory.Newenergy = (await _orderProductService.GetSalesOrderAmountAsync(2, startDate, endDate, (int)ProductCategoryEnum.Newenergy, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.OrderAmountCategory.Lithiumbattery = (await _orderProductService.GetSalesOrderAmountAsync(2, startDate, endDate, (int)ProductCategoryEnum.Lithiumbattery, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.OrderAmountCategory.ExternalNewenergy = (await _orderProductService.GetSalesOrderAmountAsync(2, startDate, endDate, (int)ProductCategoryEnum.Externalnewenergy, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.OrderAmountCategory.ExternalLithiumBattery = (await _orderProductService.GetSalesOrderAmountAsync(2, startDate, endDate, (int)ProductCategoryEnum.Externallithiumbattery, model.SalesId)).MoneyToString(true, currency.CurrencyCode);

            // Group 3 follows the same five-category pattern as group 2: in-memory filtering for
            // quantities and one call per category for amounts.
            var ml_orderP = (await _orderProductService.GetSalesListAsync(3, startDate, endDate, salesIds, 0, int.MaxValue)).ToList();
            model.Store_ml.OrderQuantity = ml_orderP.Sum(op => op.SalesQuantity);
            model.Store_ml.OrderQuantityCategory.Carbattery = ml_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Carbattery).Sum(op => op.SalesQuantity).ToString("#0.##");
            model.Store_ml.OrderQuantityCategory.Newenergy = ml_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Newenergy).Sum(op => op.SalesQuantity).ToString("#0.##");
            model.Store_ml.OrderQuantityCategory.Lithiumbattery = ml_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Lithiumbattery).Sum(op => op.SalesQuantity).ToString("#0.##");
            model.Store_ml.OrderQuantityCategory.ExternalNewenergy = ml_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Externalnewenergy).Sum(op => op.SalesQuantity).ToString("#0.##");
            model.Store_ml.OrderQuantityCategory.ExternalLithiumBattery = ml_orderP.FindAll(op => op.ProductCategoryId == (int)ProductCategoryEnum.Externallithiumbattery).Sum(op => op.SalesQuantity).ToString("#0.##");
            // Amount total for group 3, followed by its five per-category amount calls.
            model.Store_ml.OrderAmount = (await _orderProductService.GetSalesOrderAmountAsync(3, startDate, endDate, 0, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.OrderAmountCategory.Carbattery = (await _orderProductService.GetSalesOrderAmountAsync(3, startDate, endDate, (int)ProductCategoryEnum.Carbattery, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.OrderAmountCategory.Newenergy = (await _orderProductService.GetSalesOrderAmountAsync(3, startDate, endDate, (int)ProductCategoryEnum.Newenergy, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.OrderAmountCategory.Lithiumbattery = (await _orderProductService.GetSalesOrderAmountAsync(3, startDate, endDate, (int)ProductCategoryEnum.Lithiumbattery, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.OrderAmountCategory.ExternalNewenergy = (await _orderProductService.GetSalesOrderAmountAsync(3, startDate, endDate, (int)ProductCategoryEnum.Externalnewenergy, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.OrderAmountCategory.ExternalLithiumBattery = (await _orderProductService.GetSalesOrderAmountAsync(3, startDate, endDate, (int)ProductCategoryEnum.Externallithiumbattery, model.SalesId)).MoneyToString(true, currency.CurrencyCode);

            #endregion

            #region 各区域发货记录合计

            // Loading lines for group 0. Unlike the order list, this call takes model.SalesId
            // directly and has no page arguments. AllStore receives only totals here, with no
            // category breakdown.
            var all_loading = await _logisticsContainerProductService.GetLoadingListAsync(0, startDate, endDate, model.SalesId);
            // An empty loading result sums to zero.
            model.AllStore.ShippedQuantity = all_loading.Sum(op => op.ShippedQuantity);
            // Amount and cost come from separate aggregate calls over the same range and
            // salesperson, not from all_loading.
            model.AllStore.ShippedAmount = (await _logisticsContainerProductService.GetLoadingAmountAsync(0, startDate, endDate, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.AllStore.ShippedCost = (await _logisticsContainerProductService.GetLoadingCostAsync(0, startDate, endDate, model.SalesId)).MoneyToString(true, currency.CurrencyCode);

            // For groups 1 to 3, the overall shipped quantity is summed from this unfiltered list.
            // Each category quantity comes instead from a further GetLoadingListAsync call that
            // passes the category id as a fifth argument, rather than from filtering this list in
            // memory as the order section does.
            var dq_loading = await _logisticsContainerProductService.GetLoadingListAsync(1, startDate, endDate, model.SalesId);
            model.Store_dq.ShippedQuantity = dq_loading.Sum(lcp => lcp.ShippedQuantity);
            // A category with no loading lines sums to 0 and is shown as "0" under the "#0.##"
            // pattern.
            model.Store_dq.ShippedQuantityCategory.ExternalNewenergy = (await _logisticsContainerProductService.GetLoadingListAsync(1, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externalnewenergy)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_dq.ShippedQuantityCategory.ExternalLithiumBattery = (await _logisticsContainerProductService.GetLoadingListAsync(1, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externallithiumbattery)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            // Cost and then amount follow for the group and for each category, each from its own
            // call with the optional category argument. None of these calls reads another's
            // result, so their order does not change the figures.
            model.Store_dq.ShippedCost = (await _logisticsContainerProductService.GetLoadingCostAsync(1, startDate, endDate, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.ShippedCostCategory.ExternalNewenergy = (await _logisticsContainerProductService.GetLoadingCostAsync(1, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externalnewenergy)).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.ShippedCostCategory.ExternalLithiumBattery = (await _logisticsContainerProductService.GetLoadingCostAsync(1, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externallithiumbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.ShippedAmount = (await _logisticsContainerProductService.GetLoadingAmountAsync(1, startDate, endDate, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.ShippedAmountCategory.ExternalNewenergy = (await _logisticsContainerProductService.GetLoadingAmountAsync(1, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externalnewenergy)).MoneyToString(true, currency.CurrencyCode);
            model.Store_dq.ShippedAmountCategory.ExternalLithiumBattery = (await _logisticsContainerProductService.GetLoadingAmountAsync(1, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externallithiumbattery)).MoneyToString(true, currency.CurrencyCode);

            // Group 2 repeats the group 1 layout for quantity, cost and amount, but over five
            // categories.
            var lx_loading = await _logisticsContainerProductService.GetLoadingListAsync(2, startDate, endDate, model.SalesId);
            model.Store_lx.ShippedQuantity = lx_loading.Sum(lcp => lcp.ShippedQuantity);
            model.Store_lx.ShippedQuantityCategory.Carbattery = (await _logisticsContainerProductService.GetLoadingListAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Carbattery)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_lx.ShippedQuantityCategory.Newenergy = (await _logisticsContainerProductService.GetLoadingListAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Newenergy)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_lx.ShippedQuantityCategory.Lithiumbattery = (await _logisticsContainerProductService.GetLoadingListAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Lithiumbattery)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_lx.ShippedQuantityCategory.ExternalNewenergy = (await _logisticsContainerProductService.GetLoadingListAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externalnewenergy)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_lx.ShippedQuantityCategory.ExternalLithiumBattery = (await _logisticsContainerProductService.GetLoadingListAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externallithiumbattery)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_lx.ShippedCost = (await _logisticsContainerProductService.GetLoadingCostAsync(2, startDate, endDate, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedCostCategory.Carbattery = (await _logisticsContainerProductService.GetLoadingCostAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Carbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedCostCategory.Newenergy = (await _logisticsContainerProductService.GetLoadingCostAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Newenergy)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedCostCategory.Lithiumbattery = (await _logisticsContainerProductService.GetLoadingCostAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Lithiumbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedCostCategory.ExternalNewenergy = (await _logisticsContainerProductService.GetLoadingCostAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externalnewenergy)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedCostCategory.ExternalLithiumBattery = (await _logisticsContainerProductService.GetLoadingCostAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externallithiumbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedAmount = (await _logisticsContainerProductService.GetLoadingAmountAsync(2, startDate, endDate, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedAmountCategory.Carbattery = (await _logisticsContainerProductService.GetLoadingAmountAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Carbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedAmountCategory.Newenergy = (await _logisticsContainerProductService.GetLoadingAmountAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Newenergy)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedAmountCategory.Lithiumbattery = (await _logisticsContainerProductService.GetLoadingAmountAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Lithiumbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedAmountCategory.ExternalNewenergy = (await _logisticsContainerProductService.GetLoadingAmountAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externalnewenergy)).MoneyToString(true, currency.CurrencyCode);
            model.Store_lx.ShippedAmountCategory.ExternalLithiumBattery = (await _logisticsContainerProductService.GetLoadingAmountAsync(2, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externallithiumbattery)).MoneyToString(true, currency.CurrencyCode);

            // Group 3 repeats the same five-category layout as group 2.
            var ml_loading = await _logisticsContainerProductService.GetLoadingListAsync(3, startDate, endDate, model.SalesId);
            // The overall quantity comes from the unfiltered list, and the category quantities
            // come from the filtered calls below.
            model.Store_ml.ShippedQuantity = ml_loading.Sum(lcp => lcp.ShippedQuantity);
            model.Store_ml.ShippedQuantityCategory.Carbattery = (await _logisticsContainerProductService.GetLoadingListAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Carbattery)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_ml.ShippedQuantityCategory.Newenergy = (await _logisticsContainerProductService.GetLoadingListAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Newenergy)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_ml.ShippedQuantityCategory.Lithiumbattery = (await _logisticsContainerProductService.GetLoadingListAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Lithiumbattery)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_ml.ShippedQuantityCategory.ExternalNewenergy = (await _logisticsContainerProductService.GetLoadingListAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externalnewenergy)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_ml.ShippedQuantityCategory.ExternalLithiumBattery = (await _logisticsContainerProductService.GetLoadingListAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externallithiumbattery)).Sum(lcp => lcp.ShippedQuantity).ToString("#0.##");
            model.Store_ml.ShippedCost = (await _logisticsContainerProductService.GetLoadingCostAsync(3, startDate, endDate, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedCostCategory.Carbattery = (await _logisticsContainerProductService.GetLoadingCostAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Carbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedCostCategory.Newenergy = (await _logisticsContainerProductService.GetLoadingCostAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Newenergy)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedCostCategory.Lithiumbattery = (await _logisticsContainerProductService.GetLoadingCostAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Lithiumbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedCostCategory.ExternalNewenergy = (await _logisticsContainerProductService.GetLoadingCostAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externalnewenergy)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedCostCategory.ExternalLithiumBattery = (await _logisticsContainerProductService.GetLoadingCostAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externallithiumbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedAmount = (await _logisticsContainerProductService.GetLoadingAmountAsync(3, startDate, endDate, model.SalesId)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedAmountCategory.Carbattery = (await _logisticsContainerProductService.GetLoadingAmountAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Carbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedAmountCategory.Newenergy = (await _logisticsContainerProductService.GetLoadingAmountAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Newenergy)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedAmountCategory.Lithiumbattery = (await _logisticsContainerProductService.GetLoadingAmountAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Lithiumbattery)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedAmountCategory.ExternalNewenergy = (await _logisticsContainerProductService.GetLoadingAmountAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externalnewenergy)).MoneyToString(true, currency.CurrencyCode);
            model.Store_ml.ShippedAmountCategory.ExternalLithiumBattery = (await _logisticsContainerProductService.GetLoadingAmountAsync(3, startDate, endDate, model.SalesId, (int)ProductCategoryEnum.Externallithiumbattery)).MoneyToString(true, currency.CurrencyCode);

            #endregion
            
            #region 各区域期内收款情况
            // When one salesperson is chosen, only Receivable account entries are read; otherwise
            // the type filter is CurrentAccountType.ALL. The same period can therefore cover
            // different entry types depending on whether SalesId is above zero.
            var accountType = model.SalesId > 0 ? (int)CurrentAccountType.Receivable : (int)CurrentAccountType.ALL;
            // This reads every account entry in the range for the salesperson filter, again as
            // page 0 with int.MaxValue rows. The zero arguments, false and the empty string are
            // passed through to GetPagedListAsync as they stand. ToList is needed for FindAll
            // below. This section is not split by group and fills fields on the model itself.
            var accounts = (await _currentAccountService.GetPagedListAsync(0, 0, 0, 0, 0, startDate, endDate, 0, salesIds, false, accountType, "", 0, int.MaxValue)).ToList();
            // The combined figure multiplies each entry's Money by its Rate before summing and is
            // labelled with the default currency code. For example, entries of 100 at rate 7 and
            // 50 at rate 1 give 750.
            model.ReceivedAmount = accounts.Sum(ca => (ca.Money * ca.Rate)).MoneyToString(true, currency.CurrencyCode);
            // The per-currency figures sum raw Money with no rate, split by CurrencyId and
            // labelled with a fixed symbol: id 2 with "$", 1 with "¥", 3 with "€" and 4 with "RM".
            // An entry with any other CurrencyId counts toward ReceivedAmount but toward none of
            // these four.
            model.ReceivedAmount_USD = accounts.FindAll(ca => ca.CurrencyId == 2).Sum(ca => ca.Money).MoneyToString(true, "$");
            model.ReceivedAmount_CNY = accounts.FindAll(ca => ca.CurrencyId == 1).Sum(ca => ca.Money).MoneyToString(true, "¥");
            model.ReceivedAmount_EUR = accounts.FindAll(ca => ca.CurrencyId == 3).Sum(ca => ca.Money).MoneyToString(true, "€");
            model.ReceivedAmount_MYR = accounts.FindAll(ca => ca.CurrencyId == 4).Sum(ca => ca.Money).MoneyToString(true, "RM");
            #endregion

            // The instance passed in is returned after being changed in place. AllStore, the
            // Store_ groups and their category sub-objects must already be non-null on entry,
            // because the method assigns into them without creating them.
            return model;
        }
    }
}
