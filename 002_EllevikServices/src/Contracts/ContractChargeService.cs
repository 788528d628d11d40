using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data;

namespace Ellevik.Services.Contracts;

/// <summary>
/// Contract fee service
/// </summary>
public partial class ContractChargeService : IContractChargeService
{
    private readonly IRepository<ContractCharge> _contractChargeRepository;

    public ContractChargeService(IRepository<ContractCharge> contractChargeRepository)
    {
        _contractChargeRepository = contractChargeRepository;
    }

    /// <summary>
    /// Inserts
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractCharge"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task InsertAsync(ContractCharge entity)
    {
        // CreatedUtc is not set here, unlike discount inserts, so the order GetListAsync returns
        // rests on the value the caller supplies.
        await _contractChargeRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractCharge"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task UpdateAsync(ContractCharge entity)
    {
        await _contractChargeRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Deletes
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractCharge"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task DeleteAsync(ContractCharge entity)
    {
        await _contractChargeRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// GetEntityByIdAsync
    /// </summary>
    /// <param name="id">The id<see cref="int"/></param>
    /// <returns>The <see cref="Task{ContractCharge}"/></returns>
    public virtual async Task<ContractCharge> GetEntityByIdAsync(int id)
    {
        // The cache-key delegate always returns null, so no cache key is built for this lookup.
        return await _contractChargeRepository.GetByIdAsync(id, cache => { return null; });
    }

    /// <summary>
    /// GetListAsync
    /// </summary>
    /// <param name="contractId">The contractId<see cref="int"/></param>
    /// <returns>The <see cref="Task{IList{ContractCharge}}"/></returns>
    public virtual async Task<IList<ContractCharge>> GetListAsync(int contractId)
    {
        // Oldest first by CreatedUtc with no tiebreak, so charges with equal timestamps have no
        // fixed order; an unknown contract gives an empty list.
        return await _contractChargeRepository.Table.Where(c => c.ContractId == contractId).OrderBy(c => c.CreatedUtc)
            .ToListAsync();
    }
}
