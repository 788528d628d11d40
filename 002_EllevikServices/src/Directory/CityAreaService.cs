/*
 * Wraps the CityArea repository for inserts, updates, deletes and lookup by id. It also offers two
 * ordered reads: a paged list of all areas and an unpaged list for a single city.
 */
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Caching;
using Ellevik.Data;
using Ellevik.Data.Extensions;
using Ellevik.Core;

namespace Ellevik.Services.Directory;

/// <summary>
/// CityArea service
/// </summary>
public class CityAreaService : ICityAreaService
{
    #region Fields

    private IRepository<CityArea> _cityAreaRepository;

    #endregion

    #region Ctor

    public CityAreaService(IRepository<CityArea> cityAreaRepository)
    {
        _cityAreaRepository = cityAreaRepository;
    }

    #endregion

    #region Methods

    public virtual async Task InsertAsync(CityArea entity)
    {
        await _cityAreaRepository.InsertAsync(entity);
    }

    public virtual async Task UpdateAsync(CityArea entity)
    {
        await _cityAreaRepository.UpdateAsync(entity);
    }

    public virtual async Task DeleteAsync(CityArea entity)
    {
        await _cityAreaRepository.DeleteAsync(entity);
    }

    public virtual async Task<CityArea> GetEntityByIdAsync(int id)
    {
        // The key delegate passed to GetByIdAsync returns default whatever cache argument it gets.
        return await _cityAreaRepository.GetByIdAsync(id, cache => default);
    }

    public virtual async Task<IPagedList<CityArea>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
    {
        var query = _cityAreaRepository.Table;
        // DisplayOrder decides the order and Id breaks ties, so areas with equal DisplayOrder
        // still come back in a fixed sequence across pages.
        query = query.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id);

        // The lambda ignores the query it is given and returns the ordered query built above.
        return await _cityAreaRepository.GetAllPagedAsync(func => query, pageIndex, pageSize);
    }

    public virtual async Task<IList<CityArea>> GetListAsync(int CityId = 0)
    {
        // The CityId filter always applies, so the default of 0 returns only areas stored with
        // CityId 0, not every area.
        var query = _cityAreaRepository.Table.Where(c => c.CityId == CityId).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id);
        return await query.ToListAsync();
    }

    #endregion
}
