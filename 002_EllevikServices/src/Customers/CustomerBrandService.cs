/*
 * Links customers to brands and lists one customer's brands, optionally narrowed by a text search
 * on the brand name held in a separate brand table. Insert, update, delete and id lookup pass
 * straight through to the link repository.
 */
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data;

namespace Ellevik.Services.Customers
{
    public class CustomerBrandService : ICustomerBrandService
    {
        #region fields

        private readonly IRepository<CustomerBrand> _customerBrandRepository;
        /// <summary>
        /// Read only inside the search filter, to match a link's BrandId against brand names.
        /// </summary>
        private readonly IRepository<Brand> _brandRepository;

        #endregion

        #region Ctor

        public CustomerBrandService(IRepository<CustomerBrand> customerBrandRepository, IRepository<Brand> brandRepository)
        {
            _customerBrandRepository = customerBrandRepository;
            _brandRepository = brandRepository;
        }

        #endregion

        #region  Method

        public virtual async Task InsertAsync(CustomerBrand entity)
        {
            await _customerBrandRepository.InsertAsync(entity);
        }

        public virtual async Task UpdateAsync(CustomerBrand entity)
        {
            await _customerBrandRepository.UpdateAsync(entity);
        }

        public virtual async Task DeleteAsync(CustomerBrand entity)
        {
            await _customerBrandRepository.DeleteAsync(entity);
        }

        public virtual async Task<CustomerBrand> GetEntityByIdAsync(int id)
        {
            return await _customerBrandRepository.GetByIdAsync(id, cache => default);
        }

        /// <summary>
        /// Brands of one customer whose name holds the search text, ordered by DisplayOrder only.
        /// Brands with equal DisplayOrder have no defined order among themselves.
        /// </summary>
        public virtual async Task<IList<CustomerBrand>> GetListAsync(int customerId, string searchText = "")
        {
            // A null, empty or whitespace search text lets every link of the customer through.
            // Otherwise a link stays only if a Brand row with its BrandId has a name containing
            // the text. Searching "ox" keeps a link to "Foxtrot", and a link whose brand row is
            // missing drops out.
            return await _customerBrandRepository.Table.Where(cb => cb.CustomerId == customerId)
                .Where(cb => string.IsNullOrWhiteSpace(searchText) || _brandRepository.Table.Any(b => b.Id == cb.BrandId && b.BrandName.Contains(searchText)))
                .OrderBy(cb => cb.DisplayOrder).ToListAsync();
        }

        #endregion
    }
}
