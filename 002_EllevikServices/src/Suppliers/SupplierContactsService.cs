using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data;

namespace Ellevik.Services.Suppliers;

/// <summary>
/// Represents the supplier contacts service
/// </summary>
public class SupplierContactsService : ISupplierContactsService
{
    #region Fields

    private readonly IRepository<SupplierContacts> _supplierContactsRepository;

    #endregion

    #region Ctor

    public SupplierContactsService(IRepository<SupplierContacts> supplierContactsRepository)
    {
        _supplierContactsRepository = supplierContactsRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Inserts a supplier contacts
    /// </summary>
    /// <param name="entity">Supplier contact</param>
    public virtual async Task InsertAsync(SupplierContacts entity)
    {
        // Any Gid set by the caller is replaced, so each inserted contact gets a new GUID.
        entity.Gid = Guid.NewGuid();
        entity.ModifiedUtc = DateTime.UtcNow;
        // CreatedUtc and ModifiedUtc come from two separate clock reads and can differ slightly.
        entity.CreatedUtc = DateTime.UtcNow;

        await _supplierContactsRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates the supplier contacts
    /// </summary>
    /// <param name="entity">Supplier contact</param>
    public virtual async Task UpdateAsync(SupplierContacts entity)
    {
        // Only ModifiedUtc is stamped. Gid and CreatedUtc are saved exactly as they are on the
        // entity.
        entity.ModifiedUtc = DateTime.UtcNow;

        await _supplierContactsRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Delete supplier contact
    /// </summary>
    /// <param name="entity">Supplier contacts</param>
    public virtual async Task DeleteAsync(SupplierContacts entity)
    {
        await _supplierContactsRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// Gets a supplier contacts by supplier contacts identifier
    /// </summary>
    /// <param name="id">Supplier contacts identifier</param>
    public virtual async Task<SupplierContacts> GetEntityByIdAsync(int id)
    {
        return await _supplierContactsRepository.GetByIdAsync(id, cache => default);
    }

    /// <summary>
    /// Gets a supplier contact by GUID
    /// </summary>
    /// <param name="guid">Contact GUID</param>
    public virtual async Task<SupplierContacts> GetEntityByGuidAsync(Guid guid)
    {
        // An empty GUID returns null without querying the database.
        if (guid == Guid.Empty)
            return null;

        var query = from sp in _supplierContactsRepository.Table
                    where sp.Gid == guid
                    orderby sp.Id
                    select sp;

        return await query.FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets all supplier contacts
    /// </summary>
    /// <param name="supplierId">The supplier identifier; pass 0 to load all records</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="showHidden">A value indicating whether to show hidden records</param>
    public virtual async Task<IPagedList<SupplierContacts>> GetPagedListAsync(int supplierId = 0,
        int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
    {
        var query = _supplierContactsRepository.Table;

        // Zero or any negative supplier id skips the filter and pages over all contacts.
        if (supplierId > 0)
            query = query.Where(c => c.SupplierId == supplierId);

        // A fixed Id order keeps page boundaries stable between requests.
        query = query.OrderBy(c => c.Id);

        // The default page size of int.MaxValue puts every matching contact on the first page. The
        // factory ignores its argument and returns the query built above.
        return await _supplierContactsRepository.GetAllPagedAsync(func =>
        {
            return query;
        }, pageIndex, pageSize);
    }

    #endregion
}
