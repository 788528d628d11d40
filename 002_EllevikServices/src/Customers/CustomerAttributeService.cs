/*
 * Reads and writes customer attribute definitions through one repository, adding no validation of
 * its own. Besides id lookups, it finds an attribute by key and lists attributes in a fixed order,
 * optionally only those flagged for list display.
 */
using Ellevik.Core.Domain.Customers;
using Ellevik.Data;

namespace Ellevik.Services.Customers
{
    public class CustomerAttributeService : ICustomerAttributeService
    {
        #region Fields

        /// <summary>
        /// This is the only store this service touches; every method reads or writes through it.
        /// </summary>
        private readonly IRepository<CustomerAttribute> _customerAttributeRepository;

        #endregion

        #region Ctor

        public CustomerAttributeService(IRepository<CustomerAttribute> customerAttributeRepository)
        {
            _customerAttributeRepository = customerAttributeRepository;
        }

        #endregion

        #region Methods

        public virtual async Task InsertAsync(CustomerAttribute entity)
        {
            await _customerAttributeRepository.InsertAsync(entity);
        }

        public virtual async Task UpdateAsync(CustomerAttribute entity)
        {
            await _customerAttributeRepository.UpdateAsync(entity);
        }

        public virtual async Task UpdateAsync(IList<CustomerAttribute> entities)
        {
            await _customerAttributeRepository.UpdateAsync(entities);
        }

        public virtual async Task DeleteAsync(CustomerAttribute entity)
        {
            await _customerAttributeRepository.DeleteAsync(entity);
        }

        public virtual async Task<CustomerAttribute> GetEntityByIdAsync(int id)
        {
            return await _customerAttributeRepository.GetByIdAsync(id, cache => default);
        }

        public virtual async Task<CustomerAttribute> GetCustomerAttributeByKeyAsync(string key)
        {
            // The key is lower-cased before it is compared with Key, and FirstOrDefaultAsync gives
            // null when no attribute matches; a null key throws when ToLower is called on it.
            return await _customerAttributeRepository.Table.Where(ca => ca.Key.Equals(key.ToLower())).FirstOrDefaultAsync();
        }

        public virtual async Task<IList<CustomerAttribute>> GetListAsync(bool onlyDisplay = false)
        {
            var query = _customerAttributeRepository.Table;
            if (onlyDisplay)
                query = query.Where(c => c.ListDisplay);

            // Id breaks ties in DisplayOrder, so two attributes with DisplayOrder 1 and Ids 7 and
            // 3 always come back as 3, then 7.
            query = query.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id);

            return await query.ToListAsync();
        }

        #endregion
    }
}
