using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Data;

namespace Ellevik.Services.Contracts;

/// <summary>
/// Contract attribute value service
/// </summary>
public partial class ContractAttributeValueService : IContractAttributeValueService
{
    private readonly IRepository<ContractAttributeValue> _contractAttributeValueRepository;
    public ContractAttributeValueService(IRepository<ContractAttributeValue> contractAttributeValueRepository)
    {
        _contractAttributeValueRepository = contractAttributeValueRepository;
    }

    /// <summary>
    /// Inserts
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractAttributeValue"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task InsertAsync(ContractAttributeValue entity)
    {
        await _contractAttributeValueRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractAttributeValue"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task UpdateAsync(ContractAttributeValue entity)
    {
        await _contractAttributeValueRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Deletes
    /// </summary>
    /// <param name="entity">The entity<see cref="ContractAttributeValue"/></param>
    /// <returns>The <see cref="Task"/></returns>
    public virtual async Task DeleteAsync(ContractAttributeValue entity)
    {
        await _contractAttributeValueRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// GetEntityByIdAsync
    /// </summary>
    /// <param name="id">The id<see cref="int"/></param>
    /// <returns>The <see cref="Task{ContractAttributeValue}"/></returns>
    public virtual async Task<ContractAttributeValue> GetEntityByIdAsync(int id)
    {
        // The cache-key delegate always returns null, so no cache key is built for this lookup.
        return await _contractAttributeValueRepository.GetByIdAsync(id, cache => { return null; });
    }

    /// <summary>
    /// GetListAsync
    /// </summary>
    /// <returns>The <see cref="Task{IList{ContractAttributeValue}}"/></returns>
    public virtual async Task<IList<ContractAttributeValue>> GetListAsync()
    {
        // Values of all attributes share one list. With equal DisplayOrder they interleave by Id:
        // a value Id 4 of one attribute and Id 7 of another, both at order 0, list as 4, 7.
        return await _contractAttributeValueRepository.Table.OrderBy(m => m.DisplayOrder).ThenBy(m => m.Id).ToListAsync();
    }

    /// <summary>
    /// GetListAsync
    /// </summary>
    /// <param name="attributeId">The attributeId<see cref="int"/></param>
    /// <returns>The <see cref="Task{IList{ContractAttributeValue}}"/></returns>
    public virtual async Task<IList<ContractAttributeValue>> GetListAsync(int attributeId)
    {
        // Same ordering limited to one attribute; an attributeId with no values gives an empty
        // list.
        return await _contractAttributeValueRepository.Table.Where(c => c.AttributeId == attributeId).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
    }
}
