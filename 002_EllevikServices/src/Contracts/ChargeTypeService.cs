using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data;

namespace Ellevik.Services.Contracts;

/// <summary>
/// Charge type service
/// </summary>
public partial class ChargeTypeService : IChargeTypeService
{
    private readonly IRepository<ChargeType> _chargeTypeRepository;

    public ChargeTypeService(IRepository<ChargeType> chargeTypeRepository)
    {
        _chargeTypeRepository = chargeTypeRepository;
    }

    /// <summary>
    /// Inserts
    /// </summary>
    /// <param name="entity">The entity<see cref="ChargeType"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task InsertAsync(ChargeType entity)
    {
        //insert
        await _chargeTypeRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates
    /// </summary>
    /// <param name="entity">The entity<see cref="ChargeType"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task UpdateAsync(ChargeType entity)
    {
        //update
        await _chargeTypeRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Deletes
    /// </summary>
    /// <param name="entity">The entity<see cref="ChargeType"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task DeleteAsync(ChargeType entity)
    {
        //delete
        await _chargeTypeRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// GetEntityByIdAsync
    /// </summary>
    /// <param name="id">The id<see cref="int"/></param>
    /// <returns>The <see cref="Task{ChargeType}"/></returns>
    public virtual async Task<ChargeType> GetEntityByIdAsync(int id)
    {
        // The cache-key delegate always returns null, so no cache key is built for this lookup.
        return await _chargeTypeRepository.GetByIdAsync(id, cache => { return null; });
    }

    /// <summary>
    /// GetListAsync
    /// </summary>
    /// <param name="isIncome">The isIncome<see cref="bool"/></param>
    /// <param name="showHidden">The showHidden<see cref="bool"/></param>
    /// <returns>The <see cref="Task{IList{ChargeType}}"/></returns>
    public virtual async Task<IList<ChargeType>> GetListAsync(bool isIncome, bool showHidden = false)
    {
        // Types whose IsIncome differs from the argument are never returned, whatever showHidden
        // says.
        var query = _chargeTypeRepository.Table
        .Where(ct => ct.IsIncome == isIncome);

        // Unpublished types are included only when showHidden is true.
        if (!showHidden)
        {
            query = query.Where(c => c.Published);
        }

        // Sorted by DisplayOrder alone, with no Id tiebreak, so types sharing a DisplayOrder may
        // come back in any order.
        query = query.OrderBy(c => c.DisplayOrder);

        return await query.ToListAsync();
    }
}
