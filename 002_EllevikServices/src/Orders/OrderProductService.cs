/*
 * Stores and queries order line items (OrderProduct) and copies product data into per-line
 * key/value records. Insert, update, delete and lookup by id pass straight to the repository. The
 * list queries build LINQ over the repository tables and sort by DisplayOrder, usually with Id as
 * a tie-breaker. The sales queries join to contracts with ContractStatusId of 40 or more whose
 * execution start falls in an inclusive date range. TraverseSaveOrderProductRecordAsync replaces a
 * line's records with copies of a product's field records. The private helpers walk a product's
 * bill of materials recursively and save each sub-product's fields and attributes, per language,
 * through the record service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;
using Ellevik.Services.Brands;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;

namespace Ellevik.Services.Orders
{
    /// <summary>
    /// Depends only on injected repositories and services and keeps no mutable state of its own, so
    /// each call works only on the data it is given and what the repositories return.
    /// </summary>
    public class OrderProductService : IOrderProductService
    {
        #region Fields
        private readonly IRepository<OrderProduct> _orderProductRepository;
        /// <summary>
        /// Joined in the by-contract and sales-amount queries so order-level fields (ContractId,
        /// ProductCategoryId, Per) can filter or weight line items.
        /// </summary>
        private readonly IRepository<Core.Domain.Orders.Order> _orderRepository;
        /// <summary>
        /// Joined in both sales queries for the status, store, salesperson, date window and money
        /// fields of a contract.
        /// </summary>
        private readonly IRepository<Core.Domain.Contracts.Contract> _contractRepository;
        /// <summary>
        /// The services from here down serve the record-copying methods: the field copy in
        /// TraverseSaveOrderProductRecordAsync and the bill-of-materials helpers at the end.
        /// </summary>
        private readonly IBrandService _brandService;
        private readonly IProductService _productService;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IProductBomService _productBomService;
        private readonly IProductCategoryAttributeValueService _productCategoryAttributeValueService;
        private readonly IProductAttributeRecordService _productAttributeRecordService;
        private readonly IProductFieldRecordService _productFieldRecordService;
        private readonly IOrderProductRecordService _orderProductRecordService;
        private readonly ILocalizationService _localizationService;
        private readonly ILanguageService _languageService;
        #endregion

        #region Ctor

        /// <summary>
        /// All dependencies come from the caller, typically a DI container, and are stored as given
        /// without null checks.
        /// </summary>
        public OrderProductService(IRepository<OrderProduct> orderProductRepository,
            IRepository<Core.Domain.Orders.Order> orderRepository,
            IRepository<Core.Domain.Contracts.Contract> contractRepository,
            IBrandService brandService,
            IProductService productService,
            IProductCategoryService productCategoryService,
            IProductBomService productBomService,
            IProductCategoryAttributeValueService productCategoryAttributeValueService,
            IProductAttributeRecordService productAttributeRecordService,
            IProductFieldRecordService productFieldRecordService,
            IOrderProductRecordService orderProductRecordService,
            ILocalizationService localizationService,
            ILanguageService languageService
        )
        {
            this._orderProductRepository = orderProductRepository;
            this._orderRepository = orderRepository;
            _contractRepository = contractRepository;
            this._brandService = brandService;
            this._productService = productService;
            this._productCategoryService = productCategoryService;
            this._productBomService = productBomService;
            this._productCategoryAttributeValueService = productCategoryAttributeValueService;
            this._productAttributeRecordService = productAttributeRecordService;
            this._productFieldRecordService = productFieldRecordService;
            this._orderProductRecordService = orderProductRecordService;
            this._localizationService = localizationService;
            this._languageService = languageService;
        }

        #endregion

        #region Methods

        #region _orderProductRepository

        /// <summary>
        /// Insert an order product
        /// </summary>
        /// <param name="entity">Order product</param>
        public virtual async Task InsertAsync(OrderProduct entity)
        {
            // Passes the entity to the repository unchanged, with no validation or defaulting
            // here.
            await _orderProductRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Update an order product
        /// </summary>
        /// <param name="entity">Order product</param>
        public virtual async Task UpdateAsync(OrderProduct entity)
        {
            await _orderProductRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Update order products
        /// </summary>
        /// <param name="entities">Order products</param>
        public virtual async Task UpdateAsync(IList<OrderProduct> entities)
        {
            await _orderProductRepository.UpdateAsync(entities);
        }

        /// <summary>
        /// Deletes an order product
        /// </summary>
        /// <param name="entity">Order product</param>
        public virtual async Task DeleteAsync(OrderProduct entity)
        {
            await _orderProductRepository.DeleteAsync(entity);
        }

        #endregion

        #region

        #region Methods

        /// <summary>
        /// Gets an order product by id
        /// </summary>
        /// <param name="id">Order product identifier</param>
        /// <returns>Order product</returns>
        public virtual async Task<OrderProduct> GetEntityByIdAsync(int id)
        {
           return await _orderProductRepository.GetByIdAsync(id, cache => default, true, false); 
        }

        public virtual async Task<IList<OrderProduct>> GetListAsync(int[] orderProductIds)
        {
            // An empty array yields null rather than an empty list, so callers must check for
            // null; a null array throws at Length.
            if (orderProductIds.Length == 0)
                return null;

            // Results follow DisplayOrder, not the order of the ids passed in; ids with no row are
            // simply absent, and a repeated id still returns that row once.
            var orderProducts = from op in _orderProductRepository.Table
                where orderProductIds.Contains(op.Id)
                orderby op.DisplayOrder
                select op;

            return await orderProducts.ToListAsync();
        }

        /// <summary>
        /// Gets a paged list of the products of an order
        /// </summary>
        /// <param name="orderId">Order identifier</param>
        /// <returns>Order products</returns>
        public virtual async Task<IPagedList<OrderProduct>> GetPagedListAsync(int orderId,
            int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false, bool onlyUnshiped = false)
        {
            var query = _orderProductRepository.Table.Where(op => op.OrderId == orderId);

            // Keeps only lines still owed goods: with SalesQuantity 10, a line with
            // ShippedQuantity 4 stays, while 10 or 12 drops out.
            if (onlyUnshiped)
                query = query.Where(op => op.ShippedQuantity < op.SalesQuantity);
            

            // Id breaks DisplayOrder ties, so rows with equal DisplayOrder keep the same order
            // from one page request to the next.
            query = query.OrderBy(op => op.DisplayOrder)
                         .ThenBy(op => op.Id);

            // The callback ignores its argument and returns the prebuilt query, so paging is
            // applied after filtering and sorting; the default pageSize of int.MaxValue returns
            // everything as one page.
            var data = await _orderProductRepository.GetAllPagedAsync(func =>
            {
                return query;
            }, pageIndex, pageSize);

            return data;
        }

        public virtual async Task<IList<OrderProduct>> GetListByContractIdAsync(int contractId, bool includeGift = false)
        {
            // Contract membership comes from the parent order's ContractId, and the category 5
            // test reads the order's ProductCategoryId, unlike GetSalesListAsync, which tests the
            // line's own category.
            return await (from op in _orderProductRepository.Table
                          join o in _orderRepository.Table on op.OrderId equals o.Id
                          where o.ContractId == contractId
                          && (includeGift || o.ProductCategoryId != 5)
                          orderby op.DisplayOrder
                                , op.Id
                          select op).ToListAsync();
        }

        public virtual async Task<IList<OrderProduct>> GetListByOrderIdAsync(int orderId)
        {
            // Sorted by DisplayOrder, then Id, matching the order used by GetPagedListAsync for
            // the same order.
            List<OrderProduct> result = await (from op in _orderProductRepository.Table
                                               where op.OrderId == orderId
                                               orderby op.DisplayOrder, op.Id
                                               select op)
                .ToListAsync();

            return result;
        }

        public virtual async Task<IList<OrderProduct>> GetListByOrderIdsAsync(int[] orderIds)
        {
            // OrderId is the first sort key, so each order's lines come back together, sorted as
            // GetListByOrderIdAsync sorts them.
            List<OrderProduct> result = await (from op in _orderProductRepository.Table
                                               where orderIds.Contains(op.OrderId)
                                               orderby op.OrderId, op.DisplayOrder, op.Id
                                               select op)
                .ToListAsync();

            return result;
        }

        /// <summary>
        /// Gets a paged list of sold order products
        /// </summary>
        /// <param name="storeId">Store identifier; 0 for all</param>
        /// <returns>Order products</returns>
        public virtual async Task<IPagedList<OrderProduct>> GetSalesListAsync(int storeId, DateTime startDate, DateTime endDate, int[] salesIds = null,
            int pageIndex = 0, int pageSize = int.MaxValue, bool includeGift = false, string searchText = "")
        {
            // Rows are joined through the line item's ContractId, not through its order. Only
            // contracts with ContractStatusId of 40 or more whose execution start is within the
            // inclusive UTC range are kept. Category 5 is dropped unless includeGift is set. A
            // search text keeps lines whose contract number, batch or product number holds it.
            var query = (from op in _orderProductRepository.Table
                         join c in _contractRepository.Table on op.ContractId equals c.Id
                         where c.ContractStatusId >= 40 && c.ExecutionStartDateUtc >= startDate && c.ExecutionStartDateUtc <= endDate
                                && (salesIds == null || salesIds.Contains(c.UserinfoId))
                                && (c.StoreId == storeId || storeId == 0)
                                && (includeGift || op.ProductCategoryId != 5)
                                && (string.IsNullOrEmpty(searchText) || c.ContractNo.Contains(searchText) || c.ContractBatch.Contains(searchText) || op.ProductNo.Contains(searchText))
                         orderby op.DisplayOrder
                         select op);

            // A null salesIds turns off the salesperson filter, while an empty array matches no
            // contract and yields an empty page; the callback returns the prebuilt query, as in
            // GetPagedListAsync.
            var data = await _orderProductRepository.GetAllPagedAsync(func =>
            {
                return query;
            }, pageIndex, pageSize);

            return data;
        }

        /// <summary>
        /// Gets the sales amount of orders
        /// </summary>
        /// <param name="storeId">Store identifier; 0 for all</param>
        /// <returns>Sales amount</returns>
        public virtual async Task<decimal> GetSalesOrderAmountAsync(int storeId, DateTime startDate, DateTime endDate, int productCategoryId = 0, int salesId = 0, bool includeGift = false)
        {
            // Each matching order adds TotalMoney × Rate × Per rounded to 2 places: 1000 × 1.2 ×
            // 0.25 gives 300.00. A productCategoryId or salesId of 0 disables that filter, and the
            // category 5 exclusion reads the order's category.
            var query = from o in _orderRepository.Table
                        join c in _contractRepository.Table on o.ContractId equals c.Id
                        where c.ContractStatusId >= 40
                               && (c.StoreId == storeId || storeId == 0)
                               && c.ExecutionStartDateUtc >= startDate && c.ExecutionStartDateUtc <= endDate
                               && (o.ProductCategoryId == productCategoryId || productCategoryId == 0)
                               && (c.UserinfoId == salesId || salesId == 0)
                               && (includeGift || o.ProductCategoryId != 5)
                        select Math.Round((c.TotalMoney) * c.Rate * o.Per, 2);

            // Sum runs synchronously inside Task.Run, and the total of the per-order rounded
            // amounts is rounded to 2 places again.
            return Math.Round(await Task.Run(() => query.Sum()), 2);
        }

        #endregion

        #region customize

        /// <summary>
        /// Replaces the line's records in two steps: first every existing record is deleted, then
        /// one record is inserted per field record of the product. Running the delete first keeps
        /// keys the product no longer has from lingering.
        /// </summary>
        public virtual async Task TraverseSaveOrderProductRecordAsync(int orderProductId, int productId)
        {
            // Fetches all records of the line as one page of int.MaxValue size so that the delete
            // removes every one of them.
            IPagedList<OrderProductRecord> pagedList = await _orderProductRecordService.GetPagedListAsync(orderProductId, 0, int.MaxValue, false, false);
            await this._orderProductRecordService.DeleteAsync(pagedList);

            List<ProductFieldRecord> productFieldRecordList = await this._productFieldRecordService.GetListAsync(productId, 0);
            foreach (ProductFieldRecord productFieldRecord in productFieldRecordList)
            {
                // Key, Value and LanguageId are copied as they are, so a language-specific field
                // stays tied to the same language on the line.
                OrderProductRecord orderProductRecord = new OrderProductRecord()
                {
                    OrderProductId = orderProductId,
                    Key = productFieldRecord.Key,
                    Value = productFieldRecord.Value,
                    LanguageId = productFieldRecord.LanguageId
                };
                // Inserts are separate awaited calls after the delete, so a failure partway leaves
                // the line with only the records inserted so far.
                await this._orderProductRecordService.InsertOrderProductRecordAsync(orderProductRecord);
            }

        }

        /// <summary>
        /// Returns the newest line (highest Id) for the product that has a brand set, or null when
        /// there is none.
        /// </summary>
        public virtual async Task<OrderProduct> GetOrderProductAsync2(int productId)
        {
            return await _orderProductRepository.Table.Where(op => op.ProductId == productId)
                .Where(op => op.BrandId > 0)
                .OrderByDescending(op => op.Id)
                .FirstOrDefaultAsync<OrderProduct>();
        }

        #endregion

        #region private help methods

        /// <summary>
        /// Depth-first walk of the bill of materials: each sub-product's fields and attributes are
        /// saved onto the same order line, then its own sub-BOM is walked. There is no depth limit
        /// or visited set, so the walk ends only when the BOM graph has no cycles.
        /// </summary>
        private async Task CalculateProductBomListAsync(int orderProductId, int productId)
        {
            IList<Language> languageList = await this._languageService.GetAllLanguagesAsync(false, 0);

            IList<ProductBom> productBomList = await this._productBomService.CalculateSubProductBomListAsync(productId, false);
            // An empty sub-BOM ends this branch of the recursion.
            if (productBomList.Count == 0) return;

            foreach (ProductBom productBom in productBomList)
            {
                // Each BOM entry's ProductId must resolve to a product; a null here would fail in
                // SaveProductField when it reads ProductCategoryId.
                Product subProduct = await this._productService.GetEntityByIdAsync(productBom.ProductId);
                await this.SaveProductField(orderProductId, subProduct);
                await this.SaveProductAttribute(orderProductId, subProduct);
                await this.CalculateProductBomListAsync(orderProductId, productBom.ProductId);
            }
        }

        /// <summary>
        /// Keys take the form lowercase category SystemName plus a suffix: for a category named
        /// "Frame", they are "frame_ProductNo", "frame_ProductName", "frame_BrandId" and
        /// "frame_BrandName". Language-neutral values use language id 0, while names are saved once
        /// per language.
        /// </summary>
        private async Task SaveProductField(int orderProductId, Product product)
        {
            IList<Language> languageList = await this._languageService.GetAllLanguagesAsync(false, 0);

            // The product's category must exist and have a SystemName, because ToLower is called
            // on it directly.
            ProductCategory productCategory = await this._productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
            string productCategorySystemName = productCategory.SystemName.ToLower();

            string key = $"{productCategorySystemName}_{"ProductNo"}";
            string value = product.ProductNo;
            await _orderProductRecordService.SaveOrderProductRecordAsync(orderProductId, key, value, 0);

            key = $"{productCategorySystemName}_{"ProductName"}";
            // Writes one ProductName record per language, holding the name localized for that
            // language.
            foreach (Language language in languageList)
            {
                value = await this._localizationService.GetLocalizedAsync(product, p => p.ProductName, languageId: language.Id);
                await _orderProductRecordService.SaveOrderProductRecordAsync(orderProductId, key, value, language.Id);
            }

            // Brand records are written only when the product has a positive BrandId.
            if (product.BrandId > 0)
            {
                key = $"{productCategorySystemName}_{"BrandId"}";
                value = product.BrandId.ToString();
                await this._orderProductRecordService.SaveOrderProductRecordAsync(orderProductId, key, value, 0);

                // The brand is loaded once and then localized for each language below.
                Brand brand = await this._brandService.GetEntityByIdAsync(product.BrandId);
                key = $"{productCategorySystemName}_{"BrandName"}";
                foreach (Language language in languageList)
                {
                    value = await this._localizationService.GetLocalizedAsync(brand, b => b.BrandName, languageId: language.Id);
                    await _orderProductRecordService.SaveOrderProductRecordAsync(orderProductId, key, value, language.Id);
                }
            }
        }

        /// <summary>
        /// A record linked to a category attribute value (id above 0) is saved once per language
        /// with that value's localized Name. A record without a link is saved once with its raw
        /// Value under language 0.
        /// </summary>
        private async Task SaveProductAttribute(int orderProductId, Product product)
        {
            IList<Language> languageList = await this._languageService.GetAllLanguagesAsync(false, 0);

            IList<ProductAttributeRecord> productAttributeRecordList = await this._productAttributeRecordService.GetListByProductIdAsync(product.Id);

            foreach (ProductAttributeRecord productAttributeRecord in productAttributeRecordList)
            {
                string key = productAttributeRecord.Key;
                string value;

                if (productAttributeRecord.ProductCategoryAttributeValueId > 0)
                {
                    ProductCategoryAttributeValue productCategoryAttributeValue = await this._productCategoryAttributeValueService.GetEntityByIdAsync(productAttributeRecord.ProductCategoryAttributeValueId);

                    foreach (Language language in languageList)
                    {
                        // Falls back to the record's raw Value for every language when the linked
                        // attribute value no longer resolves.
                        value = productCategoryAttributeValue != null ? await this._localizationService.GetLocalizedAsync(productCategoryAttributeValue, pcav => pcav.Name, language.Id) : productAttributeRecord.Value;
                        await this._orderProductRecordService.SaveOrderProductRecordAsync(orderProductId, key, value, language.Id);
                    }
                }
                else
                {
                    value = productAttributeRecord.Value;
                    // Free-text attribute values carry no translations, so they are stored once
                    // under language 0.
                    await this._orderProductRecordService.SaveOrderProductRecordAsync(orderProductId, key, value, 0);
                }
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
