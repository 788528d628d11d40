using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data;

namespace Ellevik.Services.Suppliers;

/// <summary>
/// SupplierAttributeValue service
/// </summary>
public class SupplierAttributeValueService : ISupplierAttributeValueService
{
    #region Fields

    private readonly IRepository<SupplierAttributeValue> _supplierAttributeValueRepository;

    #endregion

    #region Ctor

    public SupplierAttributeValueService(IRepository<SupplierAttributeValue> supplierAttributeValueRepository)
    {
        _supplierAttributeValueRepository = supplierAttributeValueRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Inserts the supplier attribute value
    /// </summary>
    /// <param name="entity">Supplier attribute value</param>
    public virtual async Task InsertAsync(SupplierAttributeValue entity)
    {
        await _supplierAttributeValueRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates the supplier attribute value
    /// </summary>
    /// <param name="entity">Supplier attribute value</param>
    public virtual async Task UpdateAsync(SupplierAttributeValue entity)
    {
        await _supplierAttributeValueRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Delete supplier attribute value
    /// </summary>
    /// <param name="entity">Supplier attribute value</param>
    public virtual async Task DeleteAsync(SupplierAttributeValue entity)
    {
        await _supplierAttributeValueRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// Gets a supplier attribute value
    /// </summary>
    /// <param name="id">Supplier attribute value identifier</param>
    /// <returns>Supplier attribute value</returns>
    public virtual async Task<SupplierAttributeValue> GetEntityByIdAsync(int id)
    {
        // The cache key factory returns default for every id, rather than building a key.
        return await _supplierAttributeValueRepository.GetByIdAsync(id, cache => default);
    }

    /// <summary>
    /// Gets supplier attribute values
    /// </summary>
    /// <param name="attributeId">Supplier attribute identifier</param>
    public virtual async Task<IList<SupplierAttributeValue>> GetListAsync(int attributeId)
    {
        // The attribute id is matched exactly, with no "0 loads all" rule. Passing 0 returns only
        // values whose AttributeId is 0.
        return await _supplierAttributeValueRepository.Table
            .Where(c => c.AttributeId == attributeId)
            .OrderBy(c => c.DisplayOrder)
            .ThenBy(c => c.Id)
            .ToListAsync();
    }

    #endregion
}
