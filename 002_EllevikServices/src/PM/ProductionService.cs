/*
 * Reads and writes Production rows through a repository and answers list queries over them. Most
 * methods pass straight through to the repository. The order-and-category insert looks for an
 * existing row first and creates one only when none matches, so a pair that already exists gives
 * back the same id. The paged query filters by store and status and joins productions to product
 * categories. When search text is given it also joins to contracts, then it applies the chosen
 * sort and pages the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.PM;
using Ellevik.Data;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Common;
using LinqToDB;

namespace Ellevik.Services.PM
{
    public class ProductionService : IProductionService
    {
        private readonly IRepository<Production> _productionRepository;
        private readonly IRepository<ProductCategory> _productCategoryRepository;
        private readonly IRepository<Contract> _contractRepository;

        public ProductionService(IRepository<Production> productionRepository,
            IRepository<ProductCategory> productCategoryRepository,
            IRepository<Contract> contractRepository)
        {
            _productionRepository = productionRepository;
            _productCategoryRepository = productCategoryRepository;
            _contractRepository = contractRepository;
        }

        public virtual async Task InsertAsync(Production entity)
        {
            await _productionRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Find-or-create: returns the Id of the lowest-Id production that matches both orderId and
        /// productCategoryId. If none matches, it inserts a new Waitting production with a fresh
        /// Gid and the current UTC time and returns its Id. An orderId of 0 returns 0 without
        /// touching the table, but productCategoryId has no such check, so 0 is matched and stored
        /// as given.
        /// </summary>
        public virtual async Task<int> InsertAsync(int orderId, int productCategoryId)
        {
            if (orderId == 0)
                return 0;
            // Ordering by Id makes the match deterministic: if ids 7 and 12 both match, the found
            // branch returns 7.
            var query = _productionRepository.Table.Where(p => p.OrderId == orderId && p.ProductCategoryId == productCategoryId).OrderBy(p => p.Id);
            if (query.Any() == false)
            {
                //not found - create new
                var entity = new Production
                {
                    Gid = Guid.NewGuid(),
                    OrderId = orderId,
                    ProductCategoryId = productCategoryId,
                    ProductionStatus = ProductionStatus.Waitting,
                    CreatedUtc = DateTime.UtcNow
                };
                await _productionRepository.InsertAsync(entity);
                // The returned Id is whatever the entity holds once the repository insert has
                // completed.
                return entity.Id;
            }
            else
            {
                //found
                return (await query.FirstOrDefaultAsync())!.Id;
            }
        }

        public virtual async Task UpdateAsync(Production entity)
        {
            await _productionRepository.UpdateAsync(entity);
        }

        public virtual async Task DeleteAsync(Production entity)
        {
            await _productionRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// An empty list returns early, so the repository is not called with nothing to delete.
        /// </summary>
        public virtual async Task DeleteAsync(IList<Production> entities)
        {
            if (entities.Count == 0)
                return;
            await _productionRepository.DeleteAsync(entities);
        }

        public virtual async Task<Production> GetEntityByIdAsync(int Id)
        {
            return await _productionRepository.GetByIdAsync(Id, null);
        }

        /// <summary>
        /// Guid.Empty returns default without a query; otherwise the lowest-Id production with that
        /// Gid is returned, or default if there is none.
        /// </summary>
        public virtual async Task<Production> GetProductionByGuidAsync(Guid guid)
        {
            if (guid == Guid.Empty)
                return default;
            return await _productionRepository.Table.Where(p => p.Gid == guid)
                .OrderBy(p => p.Id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Builds one deferred query and pages it at the end. A storeId or productionStatusId of 0
        /// or less skips that filter, but productCategoryId is always applied through the category
        /// join.
        /// </summary>
        public virtual async Task<IPagedList<Production>> GetPagedListAsync(
            int storeId,
            int productCategoryId,
            int productionStatusId = 0,
            string searchText = "",
            int pageIndex = 0,
            int pageSize = int.MaxValue, bool showHidden = false, SortType sortType = SortType.CreatedOnDesc)
        {
            IQueryable<Production> query = _productionRepository.Table;
            if (storeId > 0)
                query = query.Where(p => p.StoreId == storeId);
            if(productionStatusId > 0)
            {
                query = query.Where(p => p.ProductionStatusId == productionStatusId);
            }
            // Keeps productions whose category is productCategoryId itself or a direct child of
            // it, and only when that category is published and not deleted. For productCategoryId
            // 5, rows in category 5 and in categories whose ParentProductCategoryId is 5 pass,
            // while a grandchild category does not.
            var productQuery = from p in query
                               join category in _productCategoryRepository.Table on p.ProductCategoryId equals category.Id
                               where ((category.ParentProductCategoryId == productCategoryId
                                    || category.Id == productCategoryId) && category.Published && !category.Deleted)
                              
                               select p;
            if(!string.IsNullOrWhiteSpace(searchText))
            {
                // Because this is an inner join on contracts, productions without a matching
                // contract drop out while searching. A row passes if searchText appears in either
                // ContractNo or ContractBatch.
                var contractQuery = from p in productQuery
                                    join contract in _contractRepository.Table on p.ContractId equals contract.Id
                                    where(contract.ContractNo.Contains(searchText) || contract.ContractBatch.Contains(searchText))
                                    select p;
                query = contractQuery;

            }
            else
            {
                query = productQuery;
            }
                
            // Both CreatedOn options sort by Id rather than CreatedUtc. Any other SortType sorts
            // by CreatedUtc descending, with Id descending as a tiebreak so rows with equal
            // timestamps keep a fixed order across pages.
            query = sortType switch
            {
                SortType.CreatedOnAsc => query.OrderBy(p => p.Id),
                SortType.CreatedOnDesc => query.OrderByDescending(p => p.Id),
                _ => query.OrderByDescending(p => p.CreatedUtc).ThenByDescending(p => p.Id),
            };
            // pageSize defaults to int.MaxValue, so a caller that omits it gets every matching row
            // in one page.
            return await query.ToPagedListAsync(pageIndex, pageSize);
        }
        public virtual async Task<IList<Production>> GetListAsync(
            int orderId,
            int[] productCategoryIds = null)
        {
            // A null productCategoryIds means no category filter, while an empty array matches
            // nothing, since Contains on it is false for every row.
            IQueryable<Production> query = _productionRepository.Table.Where(p => p.OrderId == orderId);
            if (productCategoryIds != null)
            {
                query = query.Where(p => productCategoryIds.Contains(p.ProductCategoryId));
            }
            query = query.OrderBy(p => p.Id);
            return await query.ToListAsync();
        }
    }
}
