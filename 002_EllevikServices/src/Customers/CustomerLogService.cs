/*
 * Keeps a log of customer events and stamps each entry's creation time in UTC on insert. It reads
 * one customer's log back page by page, newest first.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.Customers;
using Ellevik.Data;

namespace Ellevik.Services.Customers
{
    public class CustomerLogService : ICustomerLogService
    {
        #region Fields

        /// <summary>
        /// Holds the CustomerLog repository despite its name; every method uses it.
        /// </summary>
        private readonly IRepository<CustomerLog> _cityRepository;

        #endregion

        #region Ctor

        public CustomerLogService(IRepository<CustomerLog> cityRepository)
        {
            _cityRepository = cityRepository;
        }

        #endregion

        #region Methods

        public virtual async Task InsertAsync(CustomerLog entity)
        {
            // CreatedUtc is set only here. UpdateAsync leaves it as the entity holds it, so log
            // order stays tied to insertion time.
            entity.CreatedUtc = DateTime.UtcNow;
            await _cityRepository.InsertAsync(entity);
        }

        public virtual async Task UpdateAsync(CustomerLog entity)
        {
            await _cityRepository.UpdateAsync(entity);
        }

        public virtual async Task DeleteAsync(CustomerLog entity)
        {
            await _cityRepository.DeleteAsync(entity);
        }

        public virtual async Task<CustomerLog> GetEntityByIdAsync(int id)
        {
            return await _cityRepository.GetByIdAsync(id, cache => default);
        }

        public virtual async Task<IPagedList<CustomerLog>> GetPagedListAsync(int customerId, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            // Entries with the same CreatedUtc have no fixed order among themselves, since no
            // tie-breaker follows the descending sort.
            return await _cityRepository.Table.Where(c => c.CustomerId == customerId).OrderByDescending(c => c.CreatedUtc).ToPagedListAsync(pageIndex, pageSize);
        }

        #endregion
    }
}
