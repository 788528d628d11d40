using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Ad;
using Ellevik.Data;

using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Ad
{
    /// <summary>
    /// Advertising service
    /// </summary>
    public class AdvertisingService : IAdvertisingService
    {
        #region Fields

        private readonly IRepository<Core.Domain.Ad.Advertising> _advertisingRepository;

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="advertisingRepository"> Advertising repository</param>
        public AdvertisingService(IRepository<Core.Domain.Ad.Advertising> advertisingRepository)
        {
            _advertisingRepository = advertisingRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Insert advertising
        /// </summary>
        /// <param name="advertising">Advertising</param>
        public virtual async Task InsertAsync(Core.Domain.Ad.Advertising advertising)
        {
            await _advertisingRepository.InsertAsync(advertising);
        }

        /// <summary>
        /// Update advertising
        /// </summary>
        /// <param name="advertising">Advertising</param>
        public virtual async Task UpdateAsync(Core.Domain.Ad.Advertising advertising)
        {
            await _advertisingRepository.UpdateAsync(advertising);
        }

        /// <summary>
        /// Delete advertising
        /// </summary>
        /// <param name="advertising">Advertising</param>
        public virtual async Task DeleteAsync(Core.Domain.Ad.Advertising advertising)
        {
            await _advertisingRepository.DeleteAsync(advertising);
        }

        /// <summary>
        /// Get advertising by advertising identifier
        /// </summary>
        /// <param name="advertisingId">Advertising identifier</param>
        /// <returns>Advertising</returns>
        public virtual async Task<Core.Domain.Ad.Advertising> GetEntityByIdAsync(int advertisingId)
        {
            // The key factory returns default, so this lookup is given no cache key of its own.
            return await _advertisingRepository.GetByIdAsync(advertisingId, cache => default);
        }

        /// <summary>
        /// GetEntityByByGidAsync
        /// </summary>
        /// <param name="gid"> gid</param>
        /// <returns> Task<Advertising></returns>
        public virtual async Task<Core.Domain.Ad.Advertising> GetEntityByByGidAsync(Guid gid)
        {
            // As with the lookup by identifier, no cache key is supplied for the lookup by gid.
            return await _advertisingRepository.GetByGuidAsync(gid, cache => default, false);
        }

        /// <summary>
        /// Gets all advertisings
        /// </summary>
        /// <param name="languageId">Language identifier; 0 to load all records</param>
        /// <param name="advertisingTypeId">advertising type identifier; 0 to load all records</param>
        /// <param name="title">title</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <returns>Advertisings</returns>
        public virtual async Task<IPagedList<Core.Domain.Ad.Advertising>> GetPagedListAsync(int languageId = 0,
            int advertisingTypeId = 0, string title = null,
            int pageIndex = 0, int pageSize = int.MaxValue, bool? overridePublished = null)
        {
            var query = _advertisingRepository.Table;
            // Any value of zero or below skips the filter and loads every language.
            if (languageId > 0)
                query = query.Where(a => a.LanguageId == languageId);
            if (advertisingTypeId > 0)
                query = query.Where(a => a.AdvertisingTypeId == advertisingTypeId);
            // A null value returns published and unpublished ads alike.
            if (overridePublished != null)
                query = query.Where(a => a.Published == overridePublished.Value);
            // A null, empty or whitespace-only title applies no filter; otherwise any title
            // containing the text matches.
            if (!string.IsNullOrWhiteSpace(title))
                query = query.Where(a => a.Title.Contains(title));
            // Sorting comes before paging so that each page is a slice of the DisplayOrder
            // sequence.
            query = query.OrderBy(a => a.DisplayOrder);

            // With the default page size of int.MaxValue, every matching ad is returned in one
            // page.
            var advertisings = await query.ToPagedListAsync(pageIndex, pageSize);
            return advertisings;
        }

        #endregion
    }
}
