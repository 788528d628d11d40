using System.Linq.Expressions;
using Ellevik.Core;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data;

namespace Ellevik.Services.Suppliers;

/// <summary>
/// Supplier quotation service
/// </summary>
public class SupplierQuotationService : ISupplierQuotationService
{
    #region Fields

    private readonly IRepository<SupplierQuotation> _supplierQuotationRepository;
    private readonly IRepository<Core.Domain.Suppliers.Supplier> _supplierRepository;

    #endregion

    #region Ctor

    public SupplierQuotationService(IRepository<SupplierQuotation> supplierQuotationRepository,
        IRepository<Core.Domain.Suppliers.Supplier> supplierRepository)
    {
        _supplierQuotationRepository = supplierQuotationRepository;
        _supplierRepository = supplierRepository;
    }

    #endregion

    #region Supplier Quotation

    /// <summary>
    /// Inserts a supplier quotation
    /// </summary>
    /// <param name="entity">Supplier quotation</param>
    public virtual async Task InsertAsync(SupplierQuotation entity)
    {
        await _supplierQuotationRepository.InsertAsync(entity);
    }

    /// <summary>
    /// Updated a supplier quotation
    /// </summary>
    /// <param name="entity">Supplier quotation</param>
    public virtual async Task UpdateAsync(SupplierQuotation entity)
    {
        await _supplierQuotationRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// Deletes a supplier quotation
    /// </summary>
    /// <param name="entity">Supplier quotation</param>
    public virtual async Task DeleteAsync(SupplierQuotation entity)
    {
        await _supplierQuotationRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// Gets a supplier quotation
    /// </summary>
    /// <param name="id">Entity identifier</param>
    /// <returns>Supplier quotation</returns>
    public virtual async Task<SupplierQuotation> GetEntityByIdAsync(int id)
    {
        return await _supplierQuotationRepository
            .GetByIdAsync(id, cache => null!);
    }

    /// <summary>
    /// Gets a supplier quotation list
    /// </summary>
    /// <param name="supplierId">Supplier identifier</param>
    /// <param name="searchText">keyword for search</param>
    /// <param name="status">Status</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>Supplier quotation list</returns>
    public virtual async Task<IPagedList<SupplierQuotation>> GetPagedListAsync(int supplierId = 0, string searchText = "",
        int status = 0, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
    {
        // Quotations with ProductCategoryId 36 are always left out, before any other filter is
        // applied.
        var query = _supplierQuotationRepository.Table.Where(sq => sq.ProductCategoryId != 36);
        // A supplierId of zero or less means quotations from all suppliers.
        if (supplierId > 0)
        {
            query = query.Where(sq => sq.SupplierId == supplierId);
        }

        if (!string.IsNullOrEmpty(searchText))
        {
            // The search matches only the supplier's name. The inner join also drops quotations
            // that have no matching supplier row, but only when searchText is given.
            query = query.Join(_supplierRepository.Table, sq => sq.SupplierId, s => s.Id,
                    (sq, s) => new { sq, s })
                .Where(h => h.s.SupplierName.Contains(searchText))
                .Select(h => h.sq);
        }

        // A status of zero or less applies no status filter.
        if (status > 0)
        {
            query = query.Where(sq => sq.SupplierQuotationStatusId == status);
        }

        // Newest first. The order must be set before paging so that pages stay consistent.
        query = query.OrderByDescending(sq => sq.CreatedUtc);

        // The query built above is returned as is and the table argument is ignored. The default
        // pageSize of int.MaxValue returns everything as one page.
        return await _supplierQuotationRepository.GetAllPagedAsync(_ => query, pageIndex, pageSize);
    }

    #endregion
}
