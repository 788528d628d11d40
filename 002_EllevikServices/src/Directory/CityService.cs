/*
 * Wraps the City repository for basic writes and lookup by id. It also offers a paged list that
 * can be narrowed to one state or province, and a lookup of a city's id from its exact name.
 */
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Caching;
using Ellevik.Data;
using Ellevik.Data.Extensions;
using Ellevik.Core;

namespace Ellevik.Services.Directory;

/// <summary>
/// City service
/// </summary>
public class CityService : ICityService
{
    #region Fields

    private IRepository<City> _cityRepository;

    #endregion

    #region Ctor

    public CityService(IRepository<City> cityRepository)
    {
        _cityRepository = cityRepository;
    }

    #endregion

    #region Methods

    public virtual async Task InsertAsync(City entity)
    {
        await _cityRepository.InsertAsync(entity);
    }

    public virtual async Task UpdateAsync(City entity)
    {
        await _cityRepository.UpdateAsync(entity);
    }

    public virtual async Task DeleteAsync(City entity)
    {
        await _cityRepository.DeleteAsync(entity);
    }

    public virtual async Task<City> GetEntityByIdAsync(int id)
    {
        return await _cityRepository.GetByIdAsync(id, cache => default);
    }

    public virtual async Task<IPagedList<City>> GetPagedListAsync(int StateProvinceId = 0, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
    {
        var query = _cityRepository.Table;
        // Only a positive id filters: 5 returns cities of province 5, while 0 or any negative
        // value returns cities of every province.
        if (StateProvinceId > 0)
            query = query.Where(c=>c.StateProvinceId == StateProvinceId);
        query = query.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id);

        // The lambda discards its argument and supplies the filtered, ordered query built above.
        return await _cityRepository.GetAllPagedAsync(func => query, pageIndex, pageSize);
    }

    public virtual async Task<int> GetCityIdFromNameAsync(string Name)
    {
        var query = _cityRepository.Table;
        query = query.Where(c => c.CityName.Equals(Name));
        // Yields the Id of the first city whose CityName equals Name, or 0 when none matches. No
        // ordering is applied, so if several cities share the name, which one wins is not fixed
        // here.
        return (await query.FirstOrDefaultAsync())?.Id ?? 0;
    }


    #endregion
}
