/*
 * Reads and writes product categories through a category repository, and uses an order repository
 * only to find the categories a contract's orders use. Writes and the id lookup pass straight to
 * the repository. Every other read builds a LINQ query on the repository table and runs it
 * asynchronously. Most list queries drop rows flagged Deleted and, unless hidden rows are
 * requested, rows that are not Published, then sort by DisplayOrder. A ParentProductCategoryId of
 * 0 marks a top-level category in the order list, and sub-category lookups go one level below a
 * given parent.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Orders;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Products
{
    /// <summary>
    /// Product category service
    /// </summary>
    public class ProductCategoryService : IProductCategoryService
    {
        #region Fields

        private readonly IRepository<ProductCategory> _productCategoryRepository;
        /// <summary>
        /// Used only by GetListByContractIdAsync, which joins categories to orders on
        /// Order.ProductCategoryId.
        /// </summary>
        private readonly IRepository<Order> _orderRepository;

        #endregion

        #region Ctor

        public ProductCategoryService(IRepository<ProductCategory> productCategoryRepository,
            IRepository<Order> orderRepository)
        {
            _productCategoryRepository = productCategoryRepository;
            _orderRepository = orderRepository;
        }

        #endregion

        #region Methods

        public async Task InsertAsync(ProductCategory entity)
        {
            await _productCategoryRepository.InsertAsync(entity);
        }

        public async Task UpdateAsync(ProductCategory entity)
        {
            await _productCategoryRepository.UpdateAsync(entity);
        }

        public async Task DeleteAsync(ProductCategory entity)
        {
            await _productCategoryRepository.DeleteAsync(entity);
        }

        public async Task<ProductCategory> GetEntityByIdAsync(int id)
        {
            return await _productCategoryRepository.GetByIdAsync(id, cache => default);
        }

        /// <summary>
        /// Gets a product category 
        /// </summary>
        /// <param name="productCategoryGid">Product category identifier</param>
        /// <returns>Product category</returns>
        public virtual async Task<ProductCategory> GetProductCategoryByGidAsync(Guid productCategoryGid)
        {
            // An empty Guid returns null before any repository call is made.
            if (productCategoryGid == Guid.Empty)
                return null;

            return await _productCategoryRepository.GetByGuidAsync(productCategoryGid, cache => default);
        }

        /// <summary>
        /// Gets a product category
        /// </summary>
        /// <param name="systemName">system name</param>
        /// <returns>Product category</returns>
        public async Task<ProductCategory> GetProductCategoryBySystemNameAsync(string systemName)
        {
            // A null or empty system name returns null without querying. Otherwise the result is
            // the first non-deleted category with that SystemName, or null if none matches.
            if (string.IsNullOrEmpty(systemName))
                return null;

            return await _productCategoryRepository.Table
                    .Where(pc => !pc.Deleted)
                    .Where(pc => pc.SystemName.Equals(systemName))
                    .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets a product category
        /// </summary>
        /// <param name="productCategoryName">ProductCategory Name</param>
        /// <returns>Product category</returns>
        public async Task<ProductCategory> GetProductCategoryByNameAsync(string productCategoryName)
        {
            return await _productCategoryRepository.Table
                    .Where(pc => !pc.Deleted)
                    .Where(pc => pc.Name.Equals(productCategoryName))
                    .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets all product categories
        /// </summary>
        /// <param name="searchText">Product category name</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="showHidden"> A value indicating whether to show hidden records</param>
        /// <returns>Product categories</returns>
        public async Task<IPagedList<ProductCategory>> GetPagedListAsync(string searchText = "", bool onlyFinishedProduct = false,
            int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            // Filters stack in this order: non-deleted always, Published unless showHidden is set,
            // a name substring when searchText has non-whitespace text, and Finished stock status
            // when onlyFinishedProduct is set.
            var query = _productCategoryRepository.Table.Where(pc => !pc.Deleted);
            if (!showHidden)
                query = query.Where(pc => pc.Published);
            if (!string.IsNullOrWhiteSpace(searchText))
                query = query.Where(pc => pc.Name.Contains(searchText));

            if (onlyFinishedProduct)
                query = query.Where(pc => pc.StockClassificationStatusId == (int)StockClassificationStatus.Finished);

            // Sorting by parent id first groups categories under their parent before DisplayOrder
            // applies. For example, rows (parent 0, order 2), (parent 0, order 1) and (parent 5,
            // order 0) come back as (0,1), (0,2), (5,0). The default pageSize of int.MaxValue
            // returns every match on page 0.
            query = query.OrderBy(pc => pc.ParentProductCategoryId).ThenBy(pc => pc.DisplayOrder);

            return await query.ToPagedListAsync(pageIndex, pageSize);
        }

        /// <summary>
        /// Gets a list categories
        /// </summary>
        /// <returns>A list parent categories</returns>
        public async Task<IList<ProductCategory>> GetListAsync(bool showHidden = false)
        {
            var query = _productCategoryRepository.Table.Where(pc => !pc.Deleted);

            if (!showHidden)
                query = query.Where(pc => pc.Published);

            query = query.OrderBy(pc => pc.DisplayOrder);

            return await query.ToListAsync();
        }

		public async Task<IList<ProductCategory>> GetListForOrderAsync()
		{
			// Returns only top-level categories (ParentProductCategoryId 0) with Finished stock
			// status that are published and not deleted. There is no showHidden switch here.
			return await _productCategoryRepository.Table.Where(pc => !pc.Deleted).Where(pc => pc.ParentProductCategoryId == 0)
					.Where(pc => pc.StockClassificationStatusId == (int)StockClassificationStatus.Finished)
					.Where(pc => pc.Published)
				.OrderBy(pc => pc.DisplayOrder).ToListAsync();
		}
		public async Task<IList<ProductCategory>> GetListByContractIdAsync(int contractId)
		{
			// Joins each category to the orders that point at it, keeps the orders of the given
			// contract and projects back to the category. Distinct collapses the copies produced
			// when several orders share one category. Deleted and Published flags are not checked.
			return await _productCategoryRepository.Table.Join(_orderRepository.Table, q => q.Id, o => o.ProductCategoryId, (q, o) => new { q, o })
                .Where(h => h.o.ContractId == contractId)
                .Select(h => h.q).OrderBy(pc => pc.DisplayOrder).Distinct().ToListAsync();
		}


		/// <summary>
		/// Gets a sub category list
		/// </summary>
		/// <param name="categoryId">category identifier</param>
		/// <returns>A list sub categories</returns>
		public async Task<IList<ProductCategory>> GetSubCategoryListAsync(int categoryId, bool inculdeSelf = true)
        {   
            var query = _productCategoryRepository.Table;

            // With inculdeSelf the result holds the category itself plus its direct children;
            // without it, only the children. Only one level is searched. For categoryId 5 the
            // matches are rows with parent 5 and, when included, the row with id 5.
            query = inculdeSelf ? query.Where(pc => (pc.ParentProductCategoryId == categoryId || pc.Id == categoryId)) : query.Where(pc => pc.ParentProductCategoryId == categoryId);
          
            // Only Published rows are kept, and unlike the other list queries, the Deleted flag is
            // not filtered here.
            query = query.Where(pc => pc.Published).OrderBy(pc => pc.DisplayOrder);

            return await query.ToListAsync();
        }

        #endregion
    }
}
