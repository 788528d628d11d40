using Ellevik.Core;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Brands
{
    /// <summary>
    /// Represents the brand service
    /// </summary>
    public class BrandService : IBrandService
    {
        #region Fields

        private IRepository<Brand> _brandRepository;
        private IRepository<CustomerBrand> _customerBrandRepository;

        #endregion

        #region Ctor

        public BrandService(IRepository<Brand> brandRepository,
            IRepository<CustomerBrand> customerBrandRepository)
        {
            _brandRepository = brandRepository;
            _customerBrandRepository = customerBrandRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Insert a brand
        /// </summary>
        /// <param name="entity">Brand</param>
        public async Task InsertAsync(Brand entity)
        {
            await _brandRepository.InsertAsync(entity, true);
        }

        /// <summary>
        /// Insert a brand by name
        /// </summary>
        /// <param name="customerId">Customer identifier</param>
        /// <param name="brandName">Brand name</param>
        public async Task InsertAsync(int customerId, string brandName)
        {
            // A brand created from a name is always active and gets display order 20, so it sorts
            // after brands with a lower order.
            var brand = new Brand
            {
                BrandName = brandName,
                Active = true,
                DisplayOrder = 20
            };
            await InsertAsync(brand);

            if (customerId > 0)
            {
                await _customerBrandRepository.InsertAsync(new CustomerBrand
                {
                    CustomerId = customerId,
                    BrandId = brand.Id
                }, true);
            }
        }

        /// <summary>
        /// Update a brand
        /// </summary>
        /// <param name="entity">Brand</param>
        public async Task UpdateAsync(Brand entity)
        {
            await _brandRepository.UpdateAsync(entity, true);
        }

        /// <summary>
        /// Delete a brand
        /// </summary>
        /// <param name="entity">Brand</param>
        public async Task DeleteAsync(Brand entity)
        {
            await _brandRepository.DeleteAsync(entity, true);
        }

        /// <summary>
        /// Get a brand by identifier
        /// </summary>
        /// <param name="id">Brand identifier</param>
        /// <returns>Brand</returns>
        public async Task<Brand> GetEntityByIdAsync(int id)
        {
            return await _brandRepository.GetByIdAsync(id, cache => null, true, false);
        }

        /// <summary>
        /// Get a brand by name
        /// </summary>
        /// <param name="brandName">Brand name</param>
        /// <returns>Brand</returns>
        public async Task<Brand> GetBrandByNameAsync(string brandName)
        {
            // Null, empty or whitespace names return null without a query. Otherwise the first
            // exact match is returned, or null if none matches. No ordering is applied, so which
            // of several same-named brands comes back is not fixed.
            if (string.IsNullOrWhiteSpace(brandName))
                return null;

            return await _brandRepository.Table
                .Where(b => b.BrandName == brandName)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Get brands
        /// </summary>
        /// <param name="customerId">Customer identifier</param>
        /// <param name="searchName">Search text</param>
        /// <param name="onlyPublished">Whether to load only active brands</param>
        /// <returns>Brands</returns>
        public async Task<IList<Brand>> GetListAsync(int customerId = 0, string searchName = "", bool onlyPublished = true)
        {
            // Results are ordered by display order and then by identifier, so brands with equal
            // display order keep a stable order between calls.
            var query = _brandRepository.Table;

            if (onlyPublished)
                query = query.Where(b => b.Active);

            // Blank search text adds no filter. Otherwise any brand whose name contains the text
            // matches.
            if (!string.IsNullOrWhiteSpace(searchName))
                query = query.Where(b => b.BrandName.Contains(searchName));

            // The identifier breaks display order ties. For example, two brands with order 20 come
            // back with the lower identifier first.
            query = query.OrderBy(b => b.DisplayOrder).ThenBy(b => b.Id);

            return await query.ToListAsync();
        }

        /// <summary>
        /// Get paged brands
        /// </summary>
        /// <param name="customerId">Customer identifier; 0 to load brands of all customers</param>
        /// <param name="searchText">Search text</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="onlyPublished">Whether to load only active brands</param>
        /// <returns>Brands</returns>
        public async Task<IPagedList<Brand>> GetPagedListAsync(int customerId = 0, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue, bool onlyPublished = true)
        {
            var query = _brandRepository.Table;

            // A customer identifier of 0 or below skips the join and searches the brands of all
            // customers.
            if (customerId > 0)
            {
                // The inner join keeps only brands linked to this customer. A brand linked to the
                // same customer twice appears twice.
                query = from b in query
                        join cb in _customerBrandRepository.Table on b.Id equals cb.BrandId
                        where cb.CustomerId == customerId
                        select b;
            }

            if (onlyPublished)
                query = query.Where(b => b.Active);

            if (!string.IsNullOrWhiteSpace(searchText))
                query = query.Where(b => b.BrandName.Contains(searchText));

            query = query.OrderBy(b => b.DisplayOrder);

            // With the default page size of int.MaxValue, every match lands on page 0.
            return await query.ToPagedListAsync(pageIndex, pageSize, false);
        }

        /// <summary>
        /// Get brands by identifiers
        /// </summary>
        /// <param name="brandIds">Brand identifiers</param>
        /// <returns>Brands</returns>
        public async Task<IList<Brand>> GetListAsync(int[] brandIds)
        {
            // Identifiers with no matching brand are skipped, and repeated identifiers still yield
            // one row each. Results follow display order, not the order of brandIds. An empty
            // array gives an empty list.
            return await _brandRepository.Table
                .Where(b => brandIds.Contains(b.Id))
                .OrderBy(b => b.DisplayOrder)
                .ToListAsync();
        }

        #endregion
    }
}
