/*
 * Manages container loading rows that tie an order product to a logistics record and a container,
 * and reports on them. The plain methods read or write rows through the row repository. The
 * reporting methods all start from GetLoadingQuery, which joins each row to its logistics record,
 * order product, order and contract and filters by loading date and optional store, sales,
 * category, customer and contract. They then return the rows or total the amount or cost.
 * InsertOrUpdateAsync keeps one row per container and order product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data;

namespace Ellevik.Services.Shipments
{
    /// <summary>
    /// 装柜商品服务
    /// </summary>
    public partial class LogisticsContainerProductService : ILogisticsContainerProductService
    {
        #region Fields

        private readonly IRepository<LogisticsContainerProduct> _logisticsContainerProductRepository;
        private readonly IRepository<Logistics> _logisticsRepository;
        private readonly IRepository<OrderProduct> _orderProductRepository;
        private readonly IRepository<Order> _orderRepository;
        private readonly IRepository<Contract> _contractRepository;

        #endregion

        #region Ctor

        public LogisticsContainerProductService(IRepository<LogisticsContainerProduct> logisticsContainerProductRepository,
            IRepository<Logistics> logisticsRepository,
            IRepository<OrderProduct> orderProductRepository,
            IRepository<Order> orderRepository,
            IRepository<Contract> contractRepository)
        {
            _logisticsContainerProductRepository = logisticsContainerProductRepository;
            _logisticsRepository = logisticsRepository;
            _orderProductRepository = orderProductRepository;
            _orderRepository = orderRepository;
            _contractRepository = contractRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 添加
        /// </summary>
        public virtual async Task InsertAsync(LogisticsContainerProduct entity)
        {
            await _logisticsContainerProductRepository.InsertAsync(entity);
        }

        /// <summary>
        /// 添加
        /// </summary>
        public virtual async Task InsertAsync(IList<LogisticsContainerProduct> entities)
        {
            await _logisticsContainerProductRepository.InsertAsync(entities);
        }

        /// <summary>
        /// 添加或修改装柜商品：同一集装箱、同一订单商品只有一行；修改时 quantity 为 0 则保留原计划数量
        /// </summary>
        public virtual async Task InsertOrUpdateAsync(int logisticsId, int logisticsContainerId, int orderProductId, decimal shippedQuantity, decimal quantity = 0m)
        {
            // Rows are matched by container and order product only, so an existing row is reused
            // even when logisticsId differs and is moved to the new logistics record below. With
            // duplicates, the lowest Id is the one updated.
            var entity = await _logisticsContainerProductRepository.Table
                .Where(lcp => lcp.LogisticsContainerId == logisticsContainerId && lcp.OrderProductId == orderProductId)
                .OrderBy(lcp => lcp.Id)
                .FirstOrDefaultAsync();

            if (entity is null)
            {
                // A new row stores quantity as given, including the default 0.
                await InsertAsync(new LogisticsContainerProduct
                {
                    LogisticsId = logisticsId,
                    LogisticsContainerId = logisticsContainerId,
                    OrderProductId = orderProductId,
                    ShippedQuantity = shippedQuantity,
                    Quantity = quantity
                });
                return;
            }

            entity.LogisticsId = logisticsId;
            entity.ShippedQuantity = shippedQuantity;
            // Example: a row planned at 100 and updated with shippedQuantity 40 and quantity 0
            // ends with ShippedQuantity 40 and Quantity still 100, while passing 120 would replace
            // the plan. A negative quantity is ignored the same way as 0.
            if (quantity > 0)
                entity.Quantity = quantity;
            await UpdateAsync(entity);
        }

        /// <summary>
        /// 修改
        /// </summary>
        public virtual async Task UpdateAsync(LogisticsContainerProduct entity)
        {
            await _logisticsContainerProductRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// 修改
        /// </summary>
        public virtual async Task UpdateAsync(IList<LogisticsContainerProduct> entities)
        {
            await _logisticsContainerProductRepository.UpdateAsync(entities);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public virtual async Task DeleteAsync(LogisticsContainerProduct entity)
        {
            await _logisticsContainerProductRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public virtual async Task DeleteAsync(IList<LogisticsContainerProduct> entities)
        {
            await _logisticsContainerProductRepository.DeleteAsync(entities);
        }

        /// <summary>
        /// 查询单个
        /// </summary>
        public virtual async Task<LogisticsContainerProduct> GetEntityByIdAsync(int id)
        {
            return await _logisticsContainerProductRepository.GetByIdAsync(id, cache => default);
        }

        /// <summary>
        /// 获取集装箱的装柜商品列表
        /// </summary>
        public virtual async Task<IList<LogisticsContainerProduct>> GetListAsync(int logisticsContainerId)
        {
            return await _logisticsContainerProductRepository.Table
                .Where(lcp => lcp.LogisticsContainerId == logisticsContainerId)
                .OrderBy(lcp => lcp.Id)
                .ToListAsync();
        }

        /// <summary>
        /// 获取多个集装箱的装柜商品列表
        /// </summary>
        public virtual async Task<IList<LogisticsContainerProduct>> GetListAsync(int[] logisticsContainerIds)
        {
            // An empty array returns an empty list. Rows come out grouped by container, in Id
            // order within each container.
            return await _logisticsContainerProductRepository.Table
                .Where(lcp => logisticsContainerIds.Contains(lcp.LogisticsContainerId))
                .OrderBy(lcp => lcp.LogisticsContainerId).ThenBy(lcp => lcp.Id)
                .ToListAsync();
        }

        /// <summary>
        /// 获取装柜日期在区间内（含两端）的装柜商品列表，含赠品
        /// </summary>
        public virtual async Task<IList<LogisticsContainerProduct>> GetListAsync(DateTime begin, DateTime end)
        {
            // storeId 0 turns off the store filter, so this covers every store. Only the rows
            // themselves are returned, in Id order, without the joined records.
            return await GetLoadingQuery(0, begin, end, includeGift: true)
                .OrderBy(x => x.Product.Id)
                .Select(x => x.Product)
                .ToListAsync();
        }

        /// <summary>
        /// 获取分页列表（按装柜日期，含赠品；userinfoIds 为 null 时不按业务员筛选）
        /// </summary>
        public virtual async Task<IPagedList<LogisticsContainerProduct>> GetPagedListAsync(int[] userinfoIds, DateTime shippedStartDateUtc, DateTime shippedEndDateUtc
            , int storeId = 0, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            var query = GetLoadingQuery(storeId, shippedStartDateUtc, shippedEndDateUtc, includeGift: true);

            // null skips this filter, but an empty array filters out every row. The match is on
            // the contract's UserinfoId.
            if (userinfoIds is not null)
                query = query.Where(x => userinfoIds.Contains(x.Contract.UserinfoId));

            // Newest loading date comes first, and row Id breaks ties so the order is the same on
            // every page request.
            return await query
                .OrderByDescending(x => x.Logistics.LoadingDate).ThenBy(x => x.Product.Id)
                .Select(x => x.Product)
                .ToPagedListAsync(pageIndex, pageSize);
        }

        /// <summary>
        /// 检索装柜商品列表
        /// </summary>
        public virtual async Task<IList<LogisticsContainerProduct>> GetLoadingListAsync(int storeId, DateTime startDate, DateTime endDate
            , int salesId = 0, int productCategoryId = 0, int customerId = 0, int contractId = 0, bool includeGift = false)
        {
            // Defaults of 0 turn off the sales, category, customer and contract filters, and gift
            // orders are left out unless includeGift is true.
            return await GetLoadingQuery(storeId, startDate, endDate, salesId, productCategoryId, customerId, contractId, includeGift)
                .OrderBy(x => x.Product.Id)
                .Select(x => x.Product)
                .ToListAsync();
        }

        /// <summary>
        /// 检索装柜总金额（折扣单价 × 装柜数量 × 合同汇率，逐行保留两位）
        /// </summary>
        public virtual async Task<decimal> GetLoadingAmountAsync(int storeId, DateTime startDate, DateTime endDate
            , int salesId = 0, int productCategoryId = 0, int customerId = 0, int contractId = 0, bool includeGift = false)
        {
            // Each row is rounded before summing, so the total equals the sum of the two-decimal
            // row amounts: 3 × 12.345 × 1.1 = 40.7385 becomes 40.74. The rows are fetched and
            // added in memory, and with no rows the result is 0.
            var amounts = await GetLoadingQuery(storeId, startDate, endDate, salesId, productCategoryId, customerId, contractId, includeGift)
                .Select(x => Math.Round(x.Product.ShippedQuantity * x.OrderProduct.DiscountPrice * x.Contract.Rate, 2))
                .ToListAsync();

            return amounts.Sum();
        }

        /// <summary>
        /// 检索装柜总成本（产品成本 × 订单成本汇率 × 合同汇率 × 装柜数量，逐行保留两位）
        /// </summary>
        public virtual async Task<decimal> GetLoadingCostAsync(int storeId, DateTime startDate, DateTime endDate
            , int salesId = 0, int productCategoryId = 0, int customerId = 0, int contractId = 0, bool includeGift = false)
        {
            // Example: cost 5 × order cost currency rate 7.2 × contract rate 1 × quantity 10 =
            // 360.00. Rounding and summing work as in the amount method.
            var costs = await GetLoadingQuery(storeId, startDate, endDate, salesId, productCategoryId, customerId, contractId, includeGift)
                .Select(x => Math.Round(x.OrderProduct.ProductCost * x.Order.CostCurrencyRate * x.Contract.Rate * x.Product.ShippedQuantity, 2))
                .ToListAsync();

            return costs.Sum();
        }

        /// <summary>
        /// 获取物流的装柜商品列表
        /// </summary>
        public virtual async Task<IList<LogisticsContainerProduct>> GetListByLogisticsIdAsync(int logisticsId)
        {
            return await _logisticsContainerProductRepository.Table
                .Where(lcp => lcp.LogisticsId == logisticsId)
                .OrderBy(lcp => lcp.Id)
                .ToListAsync();
        }

        /// <summary>
        /// 获取多个物流的装柜商品列表
        /// </summary>
        public virtual async Task<IList<LogisticsContainerProduct>> GetListByLogisticsIdAsync(int[] logisticsIds)
        {
            // Works like the container overload but is keyed on logistics ids, with rows grouped
            // by logistics record.
            return await _logisticsContainerProductRepository.Table
                .Where(lcp => logisticsIds.Contains(lcp.LogisticsId))
                .OrderBy(lcp => lcp.LogisticsId).ThenBy(lcp => lcp.Id)
                .ToListAsync();
        }

        #endregion

        #region Utilities

        /// <summary>
        /// 装柜明细行
        /// </summary>
        protected class LoadingItem
        {
            /// <summary>
            /// Carries each joined record so that callers can filter and sort on logistics, order
            /// or contract fields before projecting down to Product.
            /// </summary>
            public LogisticsContainerProduct Product { get; set; }
            public Logistics Logistics { get; set; }
            public OrderProduct OrderProduct { get; set; }
            public Order Order { get; set; }
            public Contract Contract { get; set; }
        }

        /// <summary>
        /// 装柜日期在区间内（含两端）的装柜明细；各编号为 0 表示不筛选，分类与赠品（分类 5）按订单分类判断
        /// </summary>
        protected virtual IQueryable<LoadingItem> GetLoadingQuery(int storeId, DateTime startDate, DateTime endDate,
            int salesId = 0, int productCategoryId = 0, int customerId = 0, int contractId = 0, bool includeGift = false)
        {
            // Inner joins drop any row whose logistics record, order product, order or contract is
            // missing, and the contract comes from the logistics record's ContractId. Only the
            // logistics and contract Deleted flags are checked. Date bounds are inclusive. For
            // each id argument, the comparison with 0 makes the condition true for every row when
            // that id is 0. Category 5 rows are kept only when includeGift is true.
            return from lcp in _logisticsContainerProductRepository.Table
                   join l in _logisticsRepository.Table on lcp.LogisticsId equals l.Id
                   join op in _orderProductRepository.Table on lcp.OrderProductId equals op.Id
                   join o in _orderRepository.Table on op.OrderId equals o.Id
                   join c in _contractRepository.Table on l.ContractId equals c.Id
                   where !l.Deleted && !c.Deleted
                         && l.LoadingDate >= startDate && l.LoadingDate <= endDate
                         && (storeId == 0 || c.StoreId == storeId)
                         && (salesId == 0 || c.UserinfoId == salesId)
                         && (productCategoryId == 0 || o.ProductCategoryId == productCategoryId)
                         && (customerId == 0 || c.CustomerId == customerId)
                         && (contractId == 0 || c.Id == contractId)
                         && (includeGift || o.ProductCategoryId != 5)
                   select new LoadingItem { Product = lcp, Logistics = l, OrderProduct = op, Order = o, Contract = c };
        }

        #endregion
    }
}
