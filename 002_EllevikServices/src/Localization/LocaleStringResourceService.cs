using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Localization;
using Ellevik.Data;

namespace Ellevik.Services.Localization;

/// <summary>
/// Represents a service for handling localization resources for locale strings.
/// </summary>
public class LocaleStringResourceService : ILocaleStringResourceService
{
    #region Fields

    private IRepository<LocaleStringResource> _localeStringResourceRepository;

    #endregion

    #region Ctor

    public LocaleStringResourceService(IRepository<LocaleStringResource> localeStringResourceRepository)
    {
        _localeStringResourceRepository = localeStringResourceRepository;
    }

    #endregion

    #region Methods

    #region Locale string resource

    public virtual async Task InsertAsync(LocaleStringResource entity)
    {
        await _localeStringResourceRepository.InsertAsync(entity, true);
    }

    public virtual async Task InsertAsync(IList<LocaleStringResource> entities)
    {
        await _localeStringResourceRepository.InsertAsync(entities, true);
    }

    public virtual async Task UpdateAsync(LocaleStringResource entity)
    {
        await _localeStringResourceRepository.UpdateAsync(entity, true);
    }

    public virtual async Task UpdateAsync(IList<LocaleStringResource> entities)
    {
        await _localeStringResourceRepository.UpdateAsync(entities, true);
    }


    public virtual async Task DeleteAsync(LocaleStringResource entity)
    {
        await _localeStringResourceRepository.DeleteAsync(entity, true);
    }

    public virtual async Task DeleteAsync(IList<LocaleStringResource> entities)
    {
        await _localeStringResourceRepository.DeleteAsync(entities, true);
    }
    #endregion

    #region Lookup methods

    public virtual async Task<LocaleStringResource> GetEntityByIdAsync(int id)
    {
        return await _localeStringResourceRepository.GetByIdAsync(id, cache => null, true, false);
    }


    /// <summary>
    /// Gets a locale string resource by name
    /// </summary>
    /// <param name="languageId">Language identifier</param>
    /// <param name="resourceName">A string representing a resource name</param>
    /// <returns>Locale string resource</returns>
    public virtual async Task<LocaleStringResource> GetLocaleStringResourceByNameAsync(int languageId, string resourceName)
    {
        // A blank or whitespace-only name returns null without querying the database.
        if (string.IsNullOrWhiteSpace(resourceName))
            return null;

        // Equals becomes an SQL comparison, so case matching follows the database collation.
        // Returns null when nothing matches. If several rows share this language and name, no
        // order is set, so which one is returned is undefined.
        return await _localeStringResourceRepository.Table.Where(lsr => lsr.LanguageId == languageId && lsr.ResourceName.Equals(resourceName)).FirstOrDefaultAsync();
    }


    /// <summary>
    /// Gets all locale string resources by language identifier
    /// </summary>
    /// <param name="languageId">Language identifier</param>
    /// <param name="searchText">Text to search for in resource names and values</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>Locale string resources</returns>
    public virtual async Task<IPagedList<LocaleStringResource>> GetPagedListAsync(int languageId,
        string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue, SortType sortType = SortType.Default)
    {
        var query = _localeStringResourceRepository.Table.Where(lsr => lsr.LanguageId == languageId);

        // Blank or whitespace-only search text adds no filter, so every entry of the language is
        // listed. Otherwise an entry is kept when its name or its value contains the text.
        if(!string.IsNullOrWhiteSpace(searchText))
            query = query.Where(lsr => lsr.ResourceName.Contains(searchText)
                || lsr.ResourceValue.Contains(searchText));

        // Sorting comes before paging so that each page is cut from one fixed order. SortType.Default
        // and any value not listed here fall back to highest Id first. Equal resource names have
        // no tie-break, so under name order their rows may move between pages.
        query = sortType switch
        {
            SortType.IdAsc => query.OrderBy(c => c.Id),
            SortType.NameAsc => query.OrderBy(c => c.ResourceName),
            _ => query.OrderByDescending(lsr => lsr.Id)
        };

        // With the default pageSize of int.MaxValue, the whole filtered list comes back as one
        // page.
        return await query.ToPagedListAsync(pageIndex, pageSize, false);
    }
    #endregion

    #endregion
}
