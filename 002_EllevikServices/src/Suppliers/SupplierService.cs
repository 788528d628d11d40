/*
 * Reads and writes suppliers through a single repository. Insert fills zero location ids with
 * defaults, and delete is soft: it sets Deleted and saves with an update. Lookups and list queries
 * differ in whether they hide deleted or inactive suppliers. The select-list builder pulls
 * localized names from the localization service. New supplier numbers come from the sequence
 * service, keyed by the current UTC year and month.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data;
using Ellevik.Services.Common;
using Ellevik.Services.Common.Parameters;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Services.Suppliers;

/// <summary>
/// Supplier service
/// </summary>
public class SupplierService : ISupplierService
{
    #region Fields

    private readonly IRepository<Core.Domain.Suppliers.Supplier> _supplierRepository;
    /// <summary>
    /// Used only by GetSupplierListAsync to localize supplier names.
    /// </summary>
    private readonly ILocalizationService _localizationService;
    /// <summary>
    /// Used only by GenerateNewSupplierNoAsync to draw the running number.
    /// </summary>
    private readonly ISequenceNumberService _sequenceNumberService;

    #endregion

    #region Ctor

    public SupplierService(IRepository<Core.Domain.Suppliers.Supplier> supplierRepository,
        ILocalizationService localizationService,
        ISequenceNumberService sequenceNumberService)
    {
        _supplierRepository = supplierRepository;
        _localizationService = localizationService;
        _sequenceNumberService = sequenceNumberService;
    }

    #endregion

    #region Supplier

    /// <summary>
    /// Inserts a supplier
    /// </summary>
    /// <param name="entity">Supplier</param>
    public virtual async Task InsertAsync(Core.Domain.Suppliers.Supplier entity)
    {
        // Each location id left at 0 is replaced with 1 before the row is written; UpdateAsync
        // applies no such defaults.
        if (entity.CountryId == 0)
        {
            entity.CountryId = 1;
        }

        if (entity.StateProvinceId == 0)
        {
            entity.StateProvinceId = 1;
        }

        if (entity.CityId == 0)
        {
            entity.CityId = 1;
        }

        await _supplierRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updates a supplier
    /// </summary>
    /// <param name="entity">Supplier</param>
    public virtual async Task UpdateAsync(Core.Domain.Suppliers.Supplier entity)
    {
        await _supplierRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Deletes a supplier
    /// </summary>
    /// <param name="entity">Supplier</param>
    public virtual async Task DeleteAsync(Core.Domain.Suppliers.Supplier entity)
    {
        // The row is kept and flagged rather than removed. GetSupplierByNameAsync, both
        // GetListAsync overloads and GetPagedListAsync without showHidden skip it.
        // GetEntityByIdAsync, GetSupplierByGuidAsync and GetSupplierListAsync do not filter on
        // Deleted.
        entity.Deleted = true;
        entity.ModifiedUtc = DateTime.UtcNow;
        await _supplierRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Gets a supplier
    /// </summary>
    /// <param name="id">Entity identifier</param>
    /// <returns>Supplier</returns>
    public virtual async Task<Core.Domain.Suppliers.Supplier> GetEntityByIdAsync(int id)
    {
        return await _supplierRepository
            .GetByIdAsync(id, cache => null!);
    }

    /// <summary>
    /// Get supplier by guid
    /// </summary>
    /// <param name="supplieGuid">supplier GUID</param>
    /// <returns>Supplier</returns>
    public virtual async Task<Core.Domain.Suppliers.Supplier> GetSupplierByGuidAsync(Guid supplieGuid)
    {
        // An empty GUID returns null without querying the table.
        if (supplieGuid == Guid.Empty)
        {
            return null;
        }

        // No Deleted filter here, so a soft-deleted supplier is still found by its Gid.
        var query = from c in _supplierRepository.Table
                    where c.Gid == supplieGuid
                    select c;
        return await query.FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets a supplier by name
    /// </summary>
    /// <param name="supplierName">supplier name</param>
    /// <returns>Supplier</returns>
    public virtual async Task<Core.Domain.Suppliers.Supplier> GetSupplierByNameAsync(string supplierName)
    {
        // Null, empty or whitespace names return null without a query.
        if (string.IsNullOrWhiteSpace(supplierName))
        {
            return null;
        }

        // The name must match exactly. Deleted suppliers are excluded.
        var query = from s in _supplierRepository.Table
            where s.Deleted == false
            where s.SupplierName == supplierName
            select s;
        // No ordering is applied, so if several undeleted suppliers share the name, which one is
        // returned is not fixed.
        return await query.FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets a supplier list
    /// </summary>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>Supplier list</returns>
    public virtual async Task<IPagedList<Core.Domain.Suppliers.Supplier>> GetPagedListAsync(string searchText = "",
        int pageIndex = 0,
        int pageSize = int.MaxValue, bool showHidden = false)
    {
        var query = from c in _supplierRepository.Table
            select c;
        if (!string.IsNullOrWhiteSpace(searchText))
        {
            // A substring match on either SupplierNo or SupplierName is enough.
            query = query.Where(s => s.SupplierNo.Contains(searchText) || s.SupplierName.Contains(searchText));
        }

        // With showHidden true, soft-deleted suppliers are included. Active is never checked in
        // this method.
        if (!showHidden)
        {
            query = query.Where(s => !s.Deleted);
        }

        // Lower DisplayOrder comes first. Among equal DisplayOrder, the most recently modified
        // comes first.
        query = query.OrderBy(s => s.DisplayOrder).ThenByDescending(s => s.ModifiedUtc);
        // The delegate ignores its argument and returns the query built above. The repository
        // applies pageIndex and pageSize to it.
        return await _supplierRepository.GetAllPagedAsync(_ => query, pageIndex, pageSize);
    }

    /// <summary>
    /// Gets a supplier list
    /// </summary>
    /// <returns>Supplier list</returns>
    public virtual async Task<IList<Core.Domain.Suppliers.Supplier>> GetListAsync()
    {
        // Only active, undeleted suppliers are returned. Id descending breaks ties between equal
        // ModifiedUtc values.
        var query = from c in _supplierRepository.Table
                    where c.Active
                    where !c.Deleted
                    orderby c.ModifiedUtc descending, c.Id descending
                    select c;
        return await query.ToListAsync();
    }

    /// <summary>
    /// Gets a supplier list
    /// </summary>
    /// <returns>Supplier list</returns>
    public virtual async Task<IList<Core.Domain.Suppliers.Supplier>> GetListAsync(string searchName, int number = 8)
    {
        // Unlike the parameterless overload, inactive suppliers are kept here.
        var query = _supplierRepository.Table.Where(s => !s.Deleted);

        if (!string.IsNullOrWhiteSpace(searchName))
        {
            query = query.Where(c => c.SupplierName.Contains(searchName));
        }

        query = query.OrderBy(c => c.DisplayOrder).ThenByDescending(c => c.ModifiedUtc);

        // Skip(0) changes nothing. Take caps the result, 8 by default, so number 0 yields an empty
        // list.
        return await query.Skip(0).Take(number).ToListAsync();
    }

    /// <summary>
    /// Gets a supplier list
    /// </summary>
    /// <returns>Supplier list</returns>
    public virtual async Task<IList<SelectListItem>> GetSupplierListAsync(bool selfProduced = false)
    {
        // Neither Deleted nor Active is filtered, so soft-deleted suppliers appear in the list.
        var query = _supplierRepository.Table;

        if (selfProduced)
        {
            query = query.Where(s => s.SelfProduced);
        }

        query = query.OrderBy(c => c.DisplayOrder);

        // Each Text is the supplier's localized name. Value is the Gid in "N" format, 32 hex
        // digits without hyphens, which Guid.Parse reads back for GetSupplierByGuidAsync.
        return await query.SelectAwait(async supplier =>
            new SelectListItem
            {
                Text = await _localizationService.GetLocalizedAsync(supplier, s => s.SupplierName),
                Value = supplier.Gid.ToString("N")
            }).ToListAsync();
    }

    /// <summary>
    /// Generate new supplier no
    /// </summary>
    public virtual async Task<string> GenerateNewSupplierNoAsync(string firstLetter = "")
    {
        // The clock is read once so year and month come from the same instant. Two reads across a
        // month boundary could pair the old month with the new one.
        var utcNow = DateTime.UtcNow;
        var year = utcNow.Year;
        var month = utcNow.Month;
        // The key group is built from year and month, so each month draws its numbers from its own
        // key group.
        var keyGroup = EllevikSequenceNumberDefaults.SupplierSequenceNumberKeyGroup(year, month);
        var seq = await _sequenceNumberService.TakeANumberAsync(keyGroup);

        // The number is firstLetter, then a year code, then a month code, then seq padded to four
        // digits. With firstLetter "S" and seq 42, it ends in "0042". Values above 9999 keep every
        // digit, since "0000" only pads and never truncates.
        return firstLetter + CommonHelper.OneLetterYearCode(year) + CommonHelper.OneLetterMonthCode(month) +
               seq.ToString("0000");
    }

    #endregion
}
