using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data;

namespace Ellevik.Services.Contracts;

/// <summary>
/// Contract attribute service
/// </summary>
public partial class ContractAttributeService : IContractAttributeService
{
    private readonly IRepository<ContractAttribute> _contractAttributeRepository;

    public ContractAttributeService(IRepository<ContractAttribute> contractAttributeRepository)
    {
        _contractAttributeRepository = contractAttributeRepository;
    }

    /// <summary>
    /// Inserts
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractAttribute"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task InsertAsync(ContractAttribute entity)
    {
        await _contractAttributeRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractAttribute"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task UpdateAsync(ContractAttribute entity)
    {
        await _contractAttributeRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Deletes
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractAttribute"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task DeleteAsync(ContractAttribute entity)
    {
        await _contractAttributeRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// Gets Entity By Id
    /// </summary>
    /// <param name="id">The id<see cref="int"/></param>
    /// <returns>The <see cref="Task{ContractAttribute}"/></returns>
    public virtual async Task<ContractAttribute> GetEntityByIdAsync(int id)
    {
        // The cache-key delegate always returns null, so no cache key is built for this lookup.
        return await _contractAttributeRepository.GetByIdAsync(id, cache => { return null; });
    }

    /// <summary>
    /// Gets ContractAttribute By Key
    /// </summary>
    /// <param name="key">The key<see cref="string"/></param>
    /// <returns>The <see cref="Task{ContractAttribute}"/></returns>
    public virtual async Task<ContractAttribute> GetContractAttributeByKeyAsync(string key)
    {
        // Only the argument is lowercased, and a null key throws here. A lookup for "Area" finds a
        // row stored as "Area" only if the column collation ignores case.
        key = key.ToLower();
        // Returns null when nothing matches; with duplicate keys no order is applied, so which row
        // comes back is not fixed.
        return await _contractAttributeRepository.Table.Where(ca => ca.Key.Equals(key))
        .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets all
    /// </summary>
    /// <param name="onlyListDisplay">The onlyListDisplay<see cref="bool"/></param>
    /// <returns>The <see cref="IList{ContractAttribute}"/></returns>
    public virtual async Task<IList<ContractAttribute>> GetListAsync(bool onlyListDisplay = false)
    {
        var query = _contractAttributeRepository.Table;
        // Without the flag every attribute is returned, listed or not.
        if (onlyListDisplay)
        {
            query = query.Where(c => c.ListDisplay);
        }
        // Id breaks DisplayOrder ties, so equal-order attributes keep the same order between
        // calls.
        query = query.OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id);

        return await query.ToListAsync();
    }
}
