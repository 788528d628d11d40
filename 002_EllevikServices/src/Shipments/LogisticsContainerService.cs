/*
 * Persists and queries LogisticsContainer records through the generic repository, and reads
 * Logistics records only to filter by shipment status. The insert, update and delete methods each
 * forward a single entity or a list to the container repository. CreateLogisticsContainerAsync
 * builds a container from its key values and saves it through the single-entity InsertAsync. The
 * query methods filter by logistics or contract identifier and sort by Id ascending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data;

namespace Ellevik.Services.Shipments
{
    /// <summary>
    /// Logistics container service.
    /// </summary>
    public class LogisticsContainerService : ILogisticsContainerService
    {
        #region Fields

        private readonly IRepository<LogisticsContainer> _logisticsContainerRepository;
        /// <summary>
        /// Used only by the join in GetListByContractIdAsync, which reads the status of each
        /// container's parent Logistics row.
        /// </summary>
        private readonly IRepository<Logistics> _logisticsRepository;

        #endregion

        #region Class Constructors

        public LogisticsContainerService(IRepository<LogisticsContainer> logisticsContainerRepository, IRepository<Logistics> logisticsRepository)
        {
            _logisticsContainerRepository = logisticsContainerRepository;
            _logisticsRepository = logisticsRepository;
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Adds the logisticsContainer.
        /// </summary>
        /// <param name="entity">The logisticsContainer information.</param>
        public virtual async Task InsertAsync(LogisticsContainer entity)
        {
            // Only this single-entity overload stamps CreatedUtc; the list overload below passes
            // its entities through unchanged.
            entity.CreatedUtc = DateTime.UtcNow;
            await _logisticsContainerRepository.InsertAsync(entity);
        }

        public virtual async Task InsertAsync(IList<LogisticsContainer> entities)
        {
            await _logisticsContainerRepository.InsertAsync(entities);
        }

        /// <summary>
        /// Updates the logisticsContainer.
        /// </summary>
        /// <param name="entity">The logisticsContainer information.</param>
        public virtual async Task UpdateAsync(LogisticsContainer entity)
        {
            await _logisticsContainerRepository.UpdateAsync(entity);
        }

        public virtual async Task UpdateAsync(IList<LogisticsContainer> entities)
        {
            await _logisticsContainerRepository.UpdateAsync(entities);
        }

        /// <summary>
        /// Deletes the logisticsContainer.
        /// </summary>
        /// <param name="entity">The logisticsContainer information.</param>
        public virtual async Task DeleteAsync(LogisticsContainer entity)
        {
            await _logisticsContainerRepository.DeleteAsync(entity);
        }

        public virtual async Task DeleteAsync(IList<LogisticsContainer> entities)
        {
            await _logisticsContainerRepository.DeleteAsync(entities);
        }

        /// <summary>
        /// Gets the logisticsContainer by id.
        /// </summary>
        /// <param name="id">The logisticsContainer identifier.</param>
        /// <returns>The logisticsContainer object.</returns>
        public virtual async Task<LogisticsContainer> GetEntityByIdAsync(int id)
        {
            // The second argument is a lambda that returns default for whatever cache object it
            // receives.
            return await _logisticsContainerRepository.GetByIdAsync(id, cache => default);
        }

        public virtual async Task<LogisticsContainer> CreateLogisticsContainerAsync(int logisticsId, int contractId, string containerNo, string sealNo)
        {
            var logisticsContainer = new LogisticsContainer
            {
                LogisticsId = logisticsId,
                ContractId = contractId,
                ContainerNo = containerNo,
                SealNo = sealNo
            };
            // Going through the virtual InsertAsync rather than the repository directly means
            // CreatedUtc is set and any override of InsertAsync also runs.
            await InsertAsync(logisticsContainer);
            return logisticsContainer;
        }

        public virtual async Task<IList<LogisticsContainer>> GetListAsync(int logisticsId)
        {
            // Returns an empty list when no container has this logisticsId.
            return await _logisticsContainerRepository.Table.Where(lc => lc.LogisticsId == logisticsId)
                .OrderBy(m => m.Id).ToListAsync();
        }

        public virtual async Task<IList<LogisticsContainer>> GetListByContractIdAsync(int contractId, bool onlyCompleteShipped = false)
        {
            var query = _logisticsContainerRepository.Table.Where(lc => lc.ContractId == contractId);
            if (onlyCompleteShipped)
            {
                // The inner join keeps a container only when its Logistics row exists and its
                // status is at least Outbounded. The comparison uses the enum's integer values, so
                // it relies on later statuses having larger numbers. For example, if Outbounded
                // were 3, a parent with status 2 is dropped and one with status 3 or 4 is kept.
                query = from c in query
                        join c2 in _logisticsRepository.Table on c.LogisticsId equals c2.Id
                        where c2.LogisticsStatusId >= (int)LogisticsStatus.Outbounded
                        select c;
            }
            // The sort is applied after the optional join, so both the filtered and unfiltered
            // queries return rows in Id order.
            query = query.OrderBy(lc => lc.Id);
            return await query.ToListAsync();
        }

        public virtual async Task<IPagedList<LogisticsContainer>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            // With the default pageSize of int.MaxValue, every container comes back in a single
            // page, ordered by Id.
            return await _logisticsContainerRepository.Table.OrderBy(m => m.Id).ToPagedListAsync(pageIndex, pageSize);
        }

        #endregion
    }
}
