/*
 * Wraps an AdvertisingType repository with insert, update and delete calls that pass straight
 * through, plus lookups by id, by exact name and by optional search text. The name and list
 * queries skip rows flagged Deleted, while the id lookup returns whatever the repository holds for
 * that id.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Ad;
using Ellevik.Data;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Ad
{
    /// <summary>
    /// Advertising type service
    /// </summary>
    public class AdvertisingTypeService : IAdvertisingTypeService
    {
        #region Fields

        private readonly IRepository<AdvertisingType> _advertisingTypeRepository;

        #endregion

        #region Ctor

        public AdvertisingTypeService(IRepository<AdvertisingType> advertisingTypeRepository)
        {
            _advertisingTypeRepository = advertisingTypeRepository;
        }

        #endregion

        #region Methods

        public virtual async Task InsertAsync(AdvertisingType advertisingType)
        {
            await _advertisingTypeRepository.InsertAsync(advertisingType);
        }

        public virtual async Task UpdateAsync(AdvertisingType advertisingType)
        {
            await _advertisingTypeRepository.UpdateAsync(advertisingType);
        }

        public virtual async Task DeleteAsync(AdvertisingType advertisingType)
        {
            await _advertisingTypeRepository.DeleteAsync(advertisingType);
        }

        public virtual async Task<AdvertisingType> GetEntityByIdAsync(int advertisingTypeId)
        {
            // The lambda passed as the cache argument returns default, and no Deleted check is
            // applied here, so a deleted type is still returned by id.
            return await _advertisingTypeRepository.GetByIdAsync(advertisingTypeId, cache => default);
        }

        public virtual async Task<AdvertisingType> GetEntityByNameAsync(string advertisingTypeName)
        {
            // A null, empty or whitespace-only name returns null before any query runs.
            if (String.IsNullOrWhiteSpace(advertisingTypeName))
                return null;

            // SingleOrDefaultAsync throws if two non-deleted types share the same name.
            return await _advertisingTypeRepository.Table
                .SingleOrDefaultAsync(at => !at.Deleted && at.AdvertisingTypeName == advertisingTypeName);
        }

        public virtual async Task<IList<AdvertisingType>> GetListAsync(string searchText = "")
        {
            var query = _advertisingTypeRepository.Table.Where(at => !at.Deleted);
            // Only null or empty text skips the filter, so a text of one space still restricts
            // results to names containing a space.
            if (!String.IsNullOrEmpty(searchText))
                query = query.Where(at => at.AdvertisingTypeName.Contains(searchText));
            query = query.OrderBy(at => at.DisplayOrder);

            return await query.ToListAsync();
        }

        #endregion
    }
}
