using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core;
using Ellevik.Data;

namespace Ellevik.Services.Localization;

/// <summary>
/// Represents a service for handling localization resources for locale strings.
/// </summary>
public partial interface ILocaleStringResourceService
{
    Task InsertAsync(LocaleStringResource entity);

    Task InsertAsync(IList<LocaleStringResource> entities);

    Task UpdateAsync(LocaleStringResource entity);

    Task UpdateAsync(IList<LocaleStringResource> entities);

    Task DeleteAsync(LocaleStringResource entity);

    Task DeleteAsync(IList<LocaleStringResource> entities);

    Task<LocaleStringResource> GetEntityByIdAsync(int id);

    /// <summary>
    /// Gets a locale string resource by name
    /// </summary>
    /// <param name="languageId">Language identifier</param>
    /// <param name="resourceName">A string representing a resource name</param>
    /// <returns>Locale string resource</returns>
    Task<LocaleStringResource> GetLocaleStringResourceByNameAsync(int languageId, string resourceName);

    /// <summary>
    /// Gets all locale string resources by language identifier
    /// </summary>
    /// <param name="languageId">Language identifier</param>
    /// <param name="searchText">Text to search for in resource names and values</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>Locale string resources</returns>
    Task<IPagedList<LocaleStringResource>> GetPagedListAsync(int languageId, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue, SortType sortType = SortType.Default);
}
