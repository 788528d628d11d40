/*
 * Each of the four write and lookup methods passes its call straight to the single delivery type
 * repository, and the list method builds a query on that repository's table, narrowing it to
 * active rows unless hidden ones are asked for.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Shipments;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Shipments
{
    /// <summary>
    /// Represents a delivery type service implementation
    /// </summary>
    public partial class DeliveryTypeService : IDeliveryTypeService
    {
        #region Fields

        private readonly IRepository<DeliveryType> _deliveryTypeRepository;

        #endregion

        #region Ctor

        public DeliveryTypeService(IRepository<DeliveryType> deliveryTypeRepository)
        {
            _deliveryTypeRepository = deliveryTypeRepository;
        }
        #endregion

        #region Methods

        
        public virtual async Task InsertAsync(DeliveryType entity)
        {
            await _deliveryTypeRepository.InsertAsync(entity);
        }

        
        public virtual async Task UpdateAsync(DeliveryType entity)
        {
            await _deliveryTypeRepository.UpdateAsync(entity);
        }

        
        public virtual async Task DeleteAsync(DeliveryType entity)
        {
            await _deliveryTypeRepository.DeleteAsync(entity);
        }

        
        public virtual async Task<DeliveryType> GetEntityByIdAsync(int id)
        {
            // The lambda hands the repository a cache key function that gives the default value
            // for every call.
            return await _deliveryTypeRepository.GetByIdAsync(id,cache => default);
        }

        
        public virtual async Task<IList<DeliveryType>> GetListAsync(bool showHidden = false)
        {
            var query = _deliveryTypeRepository.Table;
            
            // With the default showHidden of false, only rows whose Active flag is set come back.
            // Passing true returns inactive rows as well.
            if (!showHidden)
                query = query.Where(dt => dt.Active);
            
            // No ordering is applied, so the row order is whatever the data store returns.
            return await query.ToListAsync();
        }

        #endregion
    }
}
