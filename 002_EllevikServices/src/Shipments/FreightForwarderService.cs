using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Ellevik.Services.Shipments
{
    /// <summary>
    /// Represents a freight forwarder service implementation
    /// </summary>
    public partial class FreightForwarderService : IFreightForwarderService
    {
        #region Fields

        private readonly IRepository<FreightForwarder> _freightForwarderRepository;

        #endregion

        #region Ctor

        public FreightForwarderService(IRepository<FreightForwarder> freightForwarderRepository)
        {
            _freightForwarderRepository = freightForwarderRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Insert a freight forwarder
        /// </summary>
        /// <param name="entity">Freight forwarder</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task InsertAsync(FreightForwarder entity)
        {
            await _freightForwarderRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Update a freight forwarder
        /// </summary>
        /// <param name="entity">Freight forwarder</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task UpdateAsync(FreightForwarder entity)
        {
            await _freightForwarderRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Delete a freight forwarder
        /// </summary>
        /// <param name="entity">Freight forwarder</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task DeleteAsync(FreightForwarder entity)
        {
            await _freightForwarderRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// Gets freight forwarder
        /// </summary>
        /// <param name="id">The freight forwarder identifier</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task<FreightForwarder> GetEntityByIdAsync(int id)
        {
            return await _freightForwarderRepository.GetByIdAsync(id, cache => default);
        }

        /// <summary>
        /// Get all freight forwarders
        /// </summary>
        /// <param name="onlyActive">Specifies whether to fetch only active freight forwarders</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task<IList<FreightForwarder>> GetListAsync(bool onlyActive = true)
        {
            // Deleted rows are always left out, whatever onlyActive says.
            var query = _freightForwarderRepository.Table.Where(ff => !ff.Deleted);

            // This list defaults to active forwarders only, while the paged list defaults to
            // including inactive ones.
            if (onlyActive)
                query = query.Where(ff => ff.Active);

            // Id breaks DisplayOrder ties, so rows with equal order come back in the same sequence
            // on every call.
            query = query.OrderBy(ff => ff.DisplayOrder).ThenBy(ff => ff.Id);

            return await query.ToListAsync();
        }

        /// <summary>
        /// Gets freight forwarders paged list
        /// </summary>
        /// <param name="searchName">Search name</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="onlyActive">Specifies whether to fetch only active freight forwarders</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task<IPagedList<FreightForwarder>> GetPagedListAsync(string searchName = "", int pageIndex = 0, int pageSize = int.MaxValue, bool onlyActive = false)
        {
            // Deleted rows are always left out, as in GetListAsync.
            var query = _freightForwarderRepository.Table.Where(ff => !ff.Deleted);

            // A null or empty search skips the name filter. Otherwise Contains becomes a substring
            // match in SQL, so case sensitivity follows the column collation.
            if (!string.IsNullOrEmpty(searchName)) query = query.Where(ff => ff.Name.Contains(searchName));

            // onlyActive defaults to false here, so inactive forwarders are included unless the
            // caller asks otherwise.
            if (onlyActive)
                query = query.Where(ff => ff.Active);

            query = query.OrderBy(rule => rule.DisplayOrder);

            // With the default pageSize of int.MaxValue, every matching row lands on a single
            // page.
            return await query.ToPagedListAsync(pageIndex, pageSize);
        }

        #endregion
    }
}
