/*
 * Wraps the StateProvince repository for inserts, updates, deletes, lookup by id and an Id-ordered
 * paged list of every state or province.
 */
using Ellevik.Core.Domain.Directory;
using Ellevik.Core.Caching;
using Ellevik.Data;
using Ellevik.Data.Extensions;
using Ellevik.Core;

namespace Ellevik.Services.Directory;

/// <summary>
/// StateProvince service
/// </summary>
public class StateProvinceService : IStateProvinceService
{
    #region Fields

    private IRepository<StateProvince> _stateProvinceRepository;

    #endregion

    #region Ctor

    public StateProvinceService(IRepository<StateProvince> stateProvinceRepository)
    {
        _stateProvinceRepository = stateProvinceRepository;
    }

    #endregion

    #region Methods

    public virtual async Task InsertAsync(StateProvince entity)
    {
        await _stateProvinceRepository.InsertAsync(entity);
    }

    public virtual async Task UpdateAsync(StateProvince entity)
    {
        await _stateProvinceRepository.UpdateAsync(entity);
    }

    public virtual async Task DeleteAsync(StateProvince entity)
    {
        await _stateProvinceRepository.DeleteAsync(entity);
    }

    public virtual async Task<StateProvince> GetEntityByIdAsync(int id)
    {
        // The key delegate passed to GetByIdAsync returns default for any cache argument.
        return await _stateProvinceRepository.GetByIdAsync(id, cache => default);
    }

    public virtual async Task<IPagedList<StateProvince>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
    {
        var query = _stateProvinceRepository.Table;
        // Ordering by Id keeps page contents consistent from one call to the next while the table
        // is unchanged.
        query = query.OrderBy(c => c.Id);

        // The lambda ignores its argument and returns the ordered query built above, so
        // GetAllPagedAsync pages that query.
        return await _stateProvinceRepository.GetAllPagedAsync(func => query, pageIndex, pageSize);
    }

    #endregion
}
