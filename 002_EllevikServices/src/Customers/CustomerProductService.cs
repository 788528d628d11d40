/*
 * Manages the rows that link customers to products. Thin async wrappers hand inserts, updates,
 * deletes and id lookups straight to the customer-product repository. The two query methods build
 * one LINQ query over that table, scoped to a customer, and may join the product table to filter
 * by category or by product number and name text. Two creation paths add a link only when no
 * matching one exists. One is keyed by customer, product and supplier ids from orders; the other
 * resolves the customer and product by GUID through the injected services.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;
using Ellevik.Services.Products;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Customers
{
    public class CustomerProductService : ICustomerProductService
    {
        #region Fields

        /// <summary>
        /// The only repository written to here; every insert, update and delete in the class goes
        /// through it.
        /// </summary>
        private readonly IRepository<CustomerProduct> _customerProductRepository;
        /// <summary>
        /// Used only as the join target for filtering by product category, number or name; never
        /// written here.
        /// </summary>
        private readonly IRepository<Product> _productRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly IRepository<ProductFieldRecord> _productFieldRecordRepository;
        /// <summary>
        /// Along with the product service, used only by AddCustomerProduct to turn GUIDs into
        /// entities.
        /// </summary>
        private readonly ICustomerService _customerService;
        private readonly IProductService _productService;

        #endregion

        #region Ctor

        public CustomerProductService(IRepository<CustomerProduct> customerProductRepository,
            IRepository<Product> productRepository,
            IRepository<ProductCategory> productCategoryRepository,
            IRepository<ProductFieldRecord> productFieldRecordRepository,
            ICustomerService customerService,
            IProductService productService)
        {
            this._customerProductRepository = customerProductRepository;
            this._productRepository = productRepository;
            this._productCategoryRepository = productCategoryRepository;
            this._productFieldRecordRepository = productFieldRecordRepository;
            this._customerService = customerService;
            this._productService = productService;
        }

        #endregion

        #region Methods


        #region CRUD

        /// <summary>
        /// 插入会员内容（异步方式）
        /// </summary>
        /// <param name="entity">会员商品</param>
        /// <returns>表示异步操作的任务</returns>
        public virtual async Task InsertAsync(CustomerProduct entity)
        {
            // Hands the entity straight to the repository with no checks of its own.
            await _customerProductRepository.InsertAsync(entity);
        }

        /// <summary>
        /// 更新会员内容（异步方式）
        /// </summary>
        /// <param name="entity">会员商品</param>
        /// <returns>表示异步操作的任务</returns>
        public virtual async Task UpdateAsync(CustomerProduct entity)
        {
            await _customerProductRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// 更新会员商品（异步方式）
        /// </summary>
        /// <param name="entities">会员商品</param>
        /// <returns>表示异步操作的任务</returns>
        public virtual async Task UpdateAsync(IList<CustomerProduct> entities)
        {
            // Batch variant: the whole list goes to the repository in one call.
            await _customerProductRepository.UpdateAsync(entities);
        }

        /// <summary>
        /// 删除会员内容（异步方式）
        /// </summary>
        /// <param name="entity">会员商品</param>
        /// <returns>表示异步操作的任务</returns>
        public virtual async Task DeleteAsync(CustomerProduct entity)
        {
            await _customerProductRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// 通过Id获取会员商品（异步方式）
        /// </summary>
        /// <param name="id">会员内容表的id键</param>
        /// <returns>表示异步操作的任务，任务完成时包含会员商品实体</returns>
        public virtual async Task<CustomerProduct> GetEntityByIdAsync(int id)
        {
            // The second argument is a selector that returns null instead of a cache key; how a
            // null key is handled is left to the repository.
            return await _customerProductRepository.GetByIdAsync(id, cache => null);
        }

        #endregion

        /// <summary>
        /// 获取会员内容内的分页列表（异步方式）
        /// </summary>
        /// <param name="searchText">搜索（产品名/编号）</param>
        /// <param name="pageIndex">当前页面索引</param>
        /// <param name="pageSize">每页数量</param>
        /// <param name="showHidden">是否显示隐藏</param>
        /// <returns>表示异步操作的任务，任务完成时包含会员内容的分页列表</returns>
        public virtual async Task<IPagedList<CustomerProduct>> GetPagedListAsync(int customerId = 0,
            int productCategoryId = 0, int? brandId = null, 
            int customerProductStatusId = 0, int stockClassificationStatusId=0,
            string searchText = "",
            int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            // The customer filter always applies, so the default customerId of 0 matches only rows
            // stored with CustomerId 0, not every customer.
            var query = _customerProductRepository.Table.Where(cp => cp.CustomerId == customerId);

            // A value of 0 or less skips category filtering.
            if (productCategoryId > 0)
            {
                // This is an inner join projected back to cp, so a customer product whose
                // ProductId has no product row drops out whenever this filter runs.
                query = query.Join(_productRepository.Table, cp => cp.ProductId, p => p.Id,
                            (cp, p) => new { cp, p })
                            .Where(h => h.p.ProductCategoryId == productCategoryId)
                            .Select(h => h.cp);
            }

            if (customerProductStatusId > 0) {
                query = query.Where(cp => cp.CustomerProductStatusId == customerProductStatusId);
            }

            // Null, empty or whitespace-only text skips the search. Otherwise the text is matched
            // as a substring of ProductNo or ProductName.
            if (!string.IsNullOrWhiteSpace(searchText)){
                // If a category was also given, this is a second join on the product table. Each
                // join keeps only rows meeting its own condition, so the two filters combine as
                // AND.
                query = query.Join(_productRepository.Table, cp => cp.ProductId, p => p.Id,
                                            (cp, p) => new { cp, p })
                                            .Where(h =>h.p.ProductNo.Contains(searchText)|| h.p.ProductName.Contains(searchText))
                                            .Select(h => h.cp);
            }

            //sort by customerproduct id
            query = query.OrderBy(cp => cp.Id);

            // Sorting by Id gives the pager a stable order across calls. The defaults ask for page
            // index 0 with a size of int.MaxValue.
            var entities = await query.ToPagedListAsync(pageIndex, pageSize);

            return entities;
        }

        /// <summary>
        /// 按会员id获取会员商品列表（异步方式）
        /// </summary>
        /// <param name="customerId">会员id</param>
        /// <returns>表示异步操作的任务，任务完成时包含订单项列表</returns>
        public virtual async Task<IList<CustomerProduct>> GetListByCustomerIdAsync(int customerId,
            int productCategoryId=0, int customerProductStatusId=0, string searchText="")
        {

            // Applies the same filters as GetPagedListAsync but loads every match.
            // AddCustomerProduct passes only customerId, so there it returns all rows of that
            // customer, whatever their Deleted flag.
            var query = _customerProductRepository.Table.Where(cp => cp.CustomerId == customerId);

            if (productCategoryId > 0)
            {
                query = query.Join(_productRepository.Table, cp => cp.ProductId, p => p.Id,
                            (cp, p) => new { cp, p })
                            .Where(h => h.p.ProductCategoryId == productCategoryId)
                            .Select(h => h.cp);
            }

            if (customerProductStatusId > 0)
            {
                query = query.Where(cp => cp.CustomerProductStatusId == customerProductStatusId);
            }

            if (!string.IsNullOrWhiteSpace(searchText))
            {
                query = query.Join(_productRepository.Table, cp => cp.ProductId, p => p.Id,
                                            (cp, p) => new { cp, p })
                                            .Where(h => h.p.ProductNo.Contains(searchText) || h.p.ProductName.Contains(searchText))
                                            .Select(h => h.cp);
            }

            //sort by customerproduct id
            query = query.OrderBy(cp => cp.Id);

            var entities = await query.ToListAsync();

            return entities;
        }

        /// <summary>
        /// 创建会员商品（来自于订单）
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="productId"></param>
        /// <param name="supplierId"></param>
        /// <returns></returns>
        public virtual async Task InsertFromOrderAsync(int customerId, int productId, int supplierId)
        {
            // 检查是否已存在
            var query = _customerProductRepository.Table;
            // Uniqueness here is per customer, product and supplier, among non-deleted rows only.
            // A soft-deleted link does not block a new insert, and the same product from another
            // supplier gets its own row.
            if (!query.Any(cp => cp.CustomerId == customerId && cp.ProductId == productId && cp.SupplierId == supplierId && !cp.Deleted))
            {
                // Rows created from orders take status 20 and set no Published or timestamp values
                // here, unlike AddCustomerProduct.
                var entity = new CustomerProduct()
                {
                    CustomerId = customerId,
                    ProductId = productId,
                    SupplierId = supplierId,
                    CustomerProductStatusId = 20,
                    Deleted = false
                };
                // Goes through InsertAsync, so an override of that virtual method also applies
                // here.
                await InsertAsync(entity);
            }
        }


        /// <summary>
        /// 从销售端添加客户产品（来自微信前端对接）
        /// </summary>
        /// <param name="customerGid">客户guid</param>
        /// <param name="productGid">产品guid</param>
        /// <returns></returns>
        public virtual async Task<bool> AddCustomerProduct(Guid customerGid, Guid productGid)
        {
            // If either GUID does not resolve, the method returns false and writes nothing; the
            // caller cannot tell which lookup failed.
            var customer = await _customerService.GetCustomerByGuidAsync(customerGid);
            if (customer == null)
            {
                return false;
            }

            var product = await _productService.GetProductByGuidAsync(productGid);
            if (product == null)
            {
                return false;
            }

            //check if customer-product exist
            var cpOfCustomer = await this.GetListByCustomerIdAsync(customer.Id);
            // Any existing row for this customer and product blocks the insert, whatever its
            // supplier or Deleted flag. This is stricter than the check in InsertFromOrderAsync.
            // The customer's whole list is loaded and searched in memory.
            if(cpOfCustomer.ToList().Find(cp=>cp.ProductId== product.Id) != null)
            {
                // So false covers both an unresolved GUID and an already existing link.
                return false;
            }

            //insert customer product
            CustomerProduct entity = new CustomerProduct()
            {
                CustomerId= customer.Id,
                ProductId= product.Id,
                SupplierId=1,
                CustomerProductStatusId=10,
                Published=true,
                Deleted= false,
                ModifiedUtc = DateTime.UtcNow,
                CreatedUtc = DateTime.UtcNow,
            };
            // Supplier is fixed at 1 and status at 10. The two timestamps come from separate reads
            // of DateTime.UtcNow, so they may differ slightly.
            await InsertAsync(entity);            

            // True is returned only after the insert has been awaited; an exception from the
            // repository propagates instead.
            return true;
        }

        /// <summary>
        /// 存在有关该产品的客户产品判断
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public virtual async Task<bool> ExistCustomerProduct(int productId)
        {
            // Not scoped to a customer and not filtered on Deleted, so any link row ever stored
            // for the product makes this true.
            return await _customerProductRepository.Table.Where(cp => cp.ProductId == productId).AnyAsync();
        }
        #endregion
    }
}
