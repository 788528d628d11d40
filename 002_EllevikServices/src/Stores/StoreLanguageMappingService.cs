using Ellevik.Core;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Stores;
using Ellevik.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Stores
{
    /// <summary>
    /// Store language mapping service
    /// </summary>
    public partial class StoreLanguageMappingService : IStoreLanguageMappingService
    {
        #region Fields

        private readonly IRepository<StoreLanguage> _storeLanguageMappingRepository;
        private readonly IRepository<Language> _languageRepository;

        #endregion

        #region Ctor

        public StoreLanguageMappingService(
            IRepository<StoreLanguage> storeLanguageMappingRepository, 
            IRepository<Language> languageRepository)
        {
            _storeLanguageMappingRepository = storeLanguageMappingRepository;
            _languageRepository = languageRepository;
        }

        #endregion

        #region Methods


        /// <summary>
        /// Inner join, so only languages mapped to the store come back, in the store's
        /// DisplayOrder. A store with no mappings gives an empty list, and a language mapped twice
        /// to one store appears twice. Store id 0 gives every language, in its own DisplayOrder.
        /// </summary>
        public async Task<IList<Language>> GetLanguagesByStoreIdAsync(int storeId)
        {
            if (storeId == 0)
                return await _languageRepository.Table.OrderBy(l => l.DisplayOrder).ToListAsync();

           var languages = await (from l in _languageRepository.Table
                                  join sl in _storeLanguageMappingRepository.Table on l.Id equals sl.LanguageId
                where sl.StoreId == storeId
                orderby sl.DisplayOrder
                select l).ToListAsync();
            
            return languages;
        }

        /// <summary>
        /// The default is the mapped language with the lowest DisplayOrder, the same ordering
        /// GetLanguagesByStoreIdAsync uses. Returns null when the store has no mappings.
        /// </summary>
        public async Task<Language> GetDefaultLanguage(int storeId)
        { 
            var languages =  await (from l in  _languageRepository.Table
                                                join sl in _storeLanguageMappingRepository.Table on l.Id equals sl.LanguageId
                    where sl.StoreId == storeId
                    orderby sl.DisplayOrder
                    select l).FirstOrDefaultAsync();
            
            return languages;
        }


        #endregion


        public virtual bool Authorize<TEntity>(TEntity entity, int storeId) where TEntity : BaseEntity, IStoreMappingSupported
        {
            // A null entity is never authorized.
            if (entity == null)
                return false;

            // Store id 0 means no store was given, so any non-null entity passes.
            if (storeId == 0)
                //return true if no store specified/found
                return true;

            // An entity not limited to stores is visible in every store.
            if (!entity.LimitedToStores)
                return true;


            return false;
        }
    }
}
