using Ellevik.Core;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Stores;

namespace Ellevik.Services.Stores;

/// <summary>
/// Store language mapping service interface
/// </summary>
public partial interface IStoreLanguageMappingService
{
    /// <summary>
    /// Get all available language configurations under the specified store
    /// </summary>
    /// <param name="storeId">Store identifier; Pass 0 to load all available records</param>
    /// <returns>Task<IList<Language>></returns>
    Task<IList<Language>> GetLanguagesByStoreIdAsync(int storeId);

    /// <summary>
    /// Gets default language of store
    /// </summary>
    /// <param name="storeId">Store identifier</param>
    /// <returns>Task<Language></returns>
    Task<Language> GetDefaultLanguage(int storeId);

    /// <summary>
    /// Authorize whether the passed entity is mapped to the specified store
    /// </summary>
    /// <param name="entity">Store-mapped entity</param>
    /// <param name="storeId">Store identifier</param>
    /// <returns>true - authorized; otherwise, false</returns>
    bool Authorize<TEntity>(TEntity entity, int storeId)
        where TEntity : BaseEntity, IStoreMappingSupported;

}
