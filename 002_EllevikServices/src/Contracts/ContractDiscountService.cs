using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data;

namespace Ellevik.Services.Contracts;

/// <summary>
/// Contract discount service
/// </summary>
public partial class ContractDiscountService : IContractDiscountService
{
    private readonly IRepository<ContractDiscount> _contractDiscountRepository;

    public ContractDiscountService(IRepository<ContractDiscount> contractDiscountRepository)
    {
        _contractDiscountRepository = contractDiscountRepository;
    }

    /// <summary>
    /// Inserts
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractDiscount"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task InsertAsync(ContractDiscount entity)
    {
        // Stamped on every insert, overwriting any caller value; updates keep whatever the entity
        // carries. GetListAsync sorts by it, so discounts list roughly in insert order.
        entity.CreatedUtc = DateTime.UtcNow;
        await _contractDiscountRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractDiscount"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task UpdateAsync(ContractDiscount entity)
    {
        await _contractDiscountRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Deletes
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractDiscount"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task DeleteAsync(ContractDiscount entity)
    {
        await _contractDiscountRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// GetEntityByIdAsync
    /// </summary>
    /// <param name="id">The id<see cref="int"/></param>
    /// <returns>The <see cref="Task{ContractDiscount}"/></returns>
    public virtual async Task<ContractDiscount> GetEntityByIdAsync(int id)
    {
        // The cache-key delegate always returns null, so no cache key is built for this lookup.
        return await _contractDiscountRepository.GetByIdAsync(id, cache => { return null; });
    }

    /// <summary>
    /// GetListAsync
    /// </summary>
    /// <param name="contractId">The contractId<see cref="int"/></param>
    /// <returns>The <see cref="Task{IList{ContractDiscount}}"/></returns>
    public virtual async Task<IList<ContractDiscount>> GetListAsync(int contractId)
    {
        // Discounts inserted in the same clock tick share a CreatedUtc and have no fixed order
        // among themselves; an unknown contract gives an empty list.
        return await _contractDiscountRepository.Table.Where(c => c.ContractId == contractId).OrderBy(c => c.CreatedUtc).ToListAsync();
    }
}
