/*
 * Stores customer contacts and stamps creation and modification times in UTC as they are written.
 * Contacts can be found by id or by Gid, or listed a page at a time, either for one customer or
 * across all customers.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data;

namespace Ellevik.Services.Customers
{
    public class CustomerContactsService : ICustomerContactsService
    {
        #region Fields

        private readonly IRepository<CustomerContacts> _customerContactsRepository;

        #endregion

        #region Ctor
        public CustomerContactsService(IRepository<CustomerContacts> customerContactsRepository)
        {
            _customerContactsRepository = customerContactsRepository;
        }

        #endregion


        #region Methods

        public virtual async Task InsertAsync(CustomerContacts entity)
        {
            entity.ModifiedUtc = DateTime.UtcNow;
            // Both stamps are set here, replacing any values the caller put on the entity.
            entity.CreatedUtc = DateTime.UtcNow;
            await _customerContactsRepository.InsertAsync(entity);
        }

        public virtual async Task UpdateAsync(CustomerContacts entity)
        {
            // Only ModifiedUtc is refreshed; CreatedUtc is saved as the entity already holds it.
            entity.ModifiedUtc = DateTime.UtcNow;
            await _customerContactsRepository.UpdateAsync(entity);
        }

        public virtual async Task DeleteAsync(CustomerContacts entity)
        {
            await _customerContactsRepository.DeleteAsync(entity);
        }

        public virtual async Task<CustomerContacts> GetEntityByIdAsync(int id)
        {
            return await _customerContactsRepository.GetByIdAsync(id, cache => default);
        }

        public virtual async Task<CustomerContacts> GetCustomerContactsByGidAsync(Guid gid)
        {
            // An empty Gid returns null without querying.
            if (gid == Guid.Empty)
                return null;
            // If several rows share a Gid, ordering by Id returns the one with the lowest Id.
            return await _customerContactsRepository.Table.Where(c => c.Gid == gid).OrderBy(c => c.Id).FirstOrDefaultAsync();
        }

        public virtual async Task<IPagedList<CustomerContacts>> GetPagedListAsync(
            int customerId = 0,
            int pageIndex = 0,
            int pageSize = int.MaxValue,
            bool showHidden = false)
        {
            var query = _customerContactsRepository.Table;
            // A customerId of zero or less applies no filter, and with the default pageSize of
            // int.MaxValue the whole set is requested in one page.
            if (customerId > 0)
                query = query.Where(c => c.CustomerId == customerId);
            // Ordering by Id gives pages a stable sequence between calls.
            query = query.OrderBy(c => c.Id);
            return await query.ToPagedListAsync(pageIndex, pageSize);
        }

        #endregion
    }
}
