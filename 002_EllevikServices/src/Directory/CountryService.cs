/*
 * Wraps the Country repository for basic writes and lookup by id. It also offers two search reads:
 * a short list filtered by publication, continent and text, and a paged list filtered by name
 * alone.
 */
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Caching;
using Ellevik.Data;
using Ellevik.Data.Extensions;
using Ellevik.Core;

namespace Ellevik.Services.Directory;

/// <summary>
/// Country service
/// </summary>
public class CountryService : ICountryService
{
    #region Fields

    private IRepository<Country> _countryRepository;

    #endregion

    #region Ctor

    public CountryService(IRepository<Country> countryRepository)
    {
        _countryRepository = countryRepository;
    }

    #endregion

    #region Methods

    public virtual async Task InsertAsync(Country entity)
    {
        await _countryRepository.InsertAsync(entity);
    }

    public virtual async Task UpdateAsync(Country entity)
    {
        await _countryRepository.UpdateAsync(entity);
    }

    public virtual async Task DeleteAsync(Country entity)
    {
        await _countryRepository.DeleteAsync(entity);
    }

    public virtual async Task<Country> GetEntityByIdAsync(int id)
    {
        return await _countryRepository.GetByIdAsync(id, cache => default);
    }

    public virtual async Task<IList<Country>> GetListAsync(string continent = "", string searchText = "", int number = 8, bool showHidden = false, bool showFree = true)
    {
        var q = _countryRepository.Table;
        // By default only Published countries are returned; showHidden true includes unpublished
        // ones.
        if (!showHidden)
            q = q.Where(c => c.Published);

        if(!string.IsNullOrEmpty(continent))
            q = q.Where(c => c.Continent.Equals(continent));

        // A country matches if its name contains searchText anywhere or its ThreeLetterIsoCode
        // begins with it; for "nor", a name containing "nor" or a code starting with "nor" both
        // qualify.
        if(!string.IsNullOrEmpty(searchText))
            q = q.Where(c => c.CountryName.Contains(searchText) || c.ThreeLetterIsoCode.StartsWith(searchText));

        q = q.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id);

        // Takes the first number rows after ordering, 8 by default; a number of 0 gives an empty
        // list.
        return await q.Skip(0).Take(number).ToListAsync();
    }

    public virtual async Task<IPagedList<Country>> GetPagedListAsync(string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue)
    {
        var q = _countryRepository.Table;
         // IsNullOrWhiteSpace here means a search made only of spaces is ignored, whereas the
         // IsNullOrEmpty check in GetListAsync would filter on those spaces.
         if (!string.IsNullOrWhiteSpace(searchText))
            q = q.Where(c => c.CountryName.Contains(searchText));

        return await q.ToPagedListAsync(pageIndex, pageSize);
    }

    #endregion
}
