using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data;

namespace Ellevik.Services.Suppliers;

/// <summary>
/// SupplierAttribute service
/// </summary>
public class SupplierAttributeService : ISupplierAttributeService
{
    #region Fields

    private readonly IRepository<SupplierAttribute> _supplierAttributeRepository;

    #endregion

    #region Ctor

    public SupplierAttributeService(IRepository<SupplierAttribute> supplierAttributeRepository)
    {
        _supplierAttributeRepository = supplierAttributeRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Inserts a supplier attribute
    /// </summary>
    /// <param name="entity">Supplier attribute</param>
    public virtual async Task InsertAsync(SupplierAttribute entity)
    {
        await _supplierAttributeRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates the supplier attribute
    /// </summary>
    /// <param name="entity">Supplier attribute</param>
    public virtual async Task UpdateAsync(SupplierAttribute entity)
    {
        await _supplierAttributeRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Delete supplier attribute
    /// </summary>
    /// <param name="entity">Supplier attribute</param>
    public virtual async Task DeleteAsync(SupplierAttribute entity)
    {
        await _supplierAttributeRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// Gets a supplier attribute 
    /// </summary>
    /// <param name="id">Supplier attribute identifier</param>
    /// <returns>Supplier attribute </returns>
    public virtual async Task<SupplierAttribute> GetEntityByIdAsync(int id)
    {
        // The cache key factory returns default for every id, rather than building a key.
        return await _supplierAttributeRepository.GetByIdAsync(id, cache => default);
    }

    /// <summary>
    /// Gets a supplier attribute
    /// </summary>
    /// <param name="key">Key of the SupplierAttribute</param>
    /// <returns>SupplierAttribute</returns>
    public virtual async Task<SupplierAttribute> GetSupplierAttributeByKeyAsync(string key)
    {
        // Only the argument is lowered before comparing, so a null key fails on ToLower. With
        // several matches, the first row the database returns is taken; with none, null is
        // returned.
        return await _supplierAttributeRepository.Table.Where(ca => ca.Key.Equals(key.ToLower())).FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets all supplier attributes
    /// </summary>
    /// <param name="onlyListDisplay">A value indicating whether we should display only records marked as "ListDisplay"; false - load all records</param>
    /// <returns>Supplier attribute collection</returns>
    public virtual async Task<IList<SupplierAttribute>> GetListAsync(bool onlyListDisplay = false)
    {
        var query = _supplierAttributeRepository.Table;

        // When the flag is false every attribute is returned, not only the ones with ListDisplay
        // unset.
        if (onlyListDisplay)
            query = query.Where(c => c.ListDisplay);

        // Id breaks ties so the order is stable. For example, two attributes with DisplayOrder 1
        // and ids 7 and 3 come out as 3, then 7.
        query = query
            .OrderBy(c => c.DisplayOrder)
            .ThenBy(c => c.Id);

        return await query.ToListAsync();
    }

    #endregion
}
