/*
 * Stores and looks up supplier product prices, each tied to a supplier quotation through
 * SupplierQuotationId. Insert, update and delete pass straight through to the price repository.
 * The two latest-offer lookups join prices to quotations and return the newest price for one
 * supplier and product, among quotations with status id 20. One of them also limits the result to
 * quotations whose area price range covers a given price. The list methods return one quotation's
 * prices in Id order, and the paged method can narrow them by product name or number through a
 * join to products.
 */
using Ellevik.Core.Caching;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.Suppliers;

public class SupplierProductPriceService : ISupplierProductPriceService
{
    private readonly IRepository<SupplierProductPrice> _supplierProductPriceRepository;
    private readonly IRepository<SupplierQuotation> _supplierQuotationRepository;
    private readonly IRepository<Product> _productRepository;

    public SupplierProductPriceService(IRepository<SupplierProductPrice> supplierProductPriceRepository, IRepository<SupplierQuotation> supplierQuotationRepository, IRepository<Product> productRepository)
    {
        _supplierProductPriceRepository = supplierProductPriceRepository;
        _supplierQuotationRepository = supplierQuotationRepository;
        _productRepository = productRepository;
    }

    public virtual async Task InsertAsync(SupplierProductPrice entity)
    {
        await _supplierProductPriceRepository.InsertAsync(entity, true);
    }

    public virtual async Task InsertAsync(IList<SupplierProductPrice> entities)
    {
        await _supplierProductPriceRepository.InsertAsync(entities, true);
    }

    public virtual async Task UpdateAsync(SupplierProductPrice entity)
    {
        await _supplierProductPriceRepository.UpdateAsync(entity, true);
    }

    public virtual async Task UpdateAsync(IList<SupplierProductPrice> entities)
    {
        await _supplierProductPriceRepository.UpdateAsync(entities, true);
    }

    public virtual async Task DeleteAsync(SupplierProductPrice entity)
    {
        await _supplierProductPriceRepository.DeleteAsync(entity, true);
    }

    public virtual async Task DeleteAsync(IList<SupplierProductPrice> entities)
    {
        await _supplierProductPriceRepository.DeleteAsync(entities, true);
    }

    public virtual async Task<SupplierProductPrice> GetEntityByIdAsync(int id)
    {
        return await _supplierProductPriceRepository.GetByIdAsync(id, cache => default, true, false);
    }

    /// <summary>
    /// The inner join drops prices that have no quotation row. Sorting by CreatedUtc descending
    /// makes FirstOrDefaultAsync return the newest match, or null when no price qualifies.
    /// </summary>
    public virtual async Task<SupplierProductPrice> GetLatestOfferAsync(int supplierId, int productId)
    {
        return await _supplierProductPriceRepository.Table
            .Join(_supplierQuotationRepository.Table,
                  spp => spp.SupplierQuotationId,
                  sq => sq.Id,
                  (spp, sq) => new { spp, sq })
            .Where(h => h.sq.SupplierId == supplierId && h.sq.SupplierQuotationStatusId == 20 && h.spp.ProductId == productId)
            .OrderByDescending(h => h.spp.CreatedUtc)
            .Select(h => h.spp)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Works like GetLatestOfferAsync, but the quotation's area range must include areaPrice at
    /// both ends. With AreaMinPrice 100 and AreaMaxPrice 200, an areaPrice of 100 or 200 matches
    /// and 201 does not. The product filter is applied before the join.
    /// </summary>
    public virtual async Task<SupplierProductPrice> GetLatestOfferByProductIdAsync(int supplierId, int productId, decimal areaPrice)
    {
        return await _supplierProductPriceRepository.Table
            .Where(spp => spp.ProductId == productId)
            .Join(_supplierQuotationRepository.Table,
                  spp => spp.SupplierQuotationId,
                  sq => sq.Id,
                  (spp, sq) => new { spp, sq })
            .Where(h => h.sq.SupplierId == supplierId
                         && h.sq.AreaMinPrice <= areaPrice
                         && h.sq.AreaMaxPrice >= areaPrice
                         && h.sq.SupplierQuotationStatusId == 20)
            .OrderByDescending(h => h.spp.CreatedUtc)
            .Select(h => h.spp)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Returns every price of the quotation in Id order, or an empty list when the quotation has
    /// none.
    /// </summary>
    public virtual async Task<IList<SupplierProductPrice>> GetListAsync(int supplierQuotationId)
    {
        return await (from spp in _supplierProductPriceRepository.Table
                      where spp.SupplierQuotationId == supplierQuotationId
                      orderby spp.Id
                      select spp).ToListAsync();
    }

    public virtual async Task<IPagedList<SupplierProductPrice>> GetPagedListAsync(int supplierQuotationId, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue)
    {
        var query = from spp in _supplierProductPriceRepository.Table
                    where spp.SupplierQuotationId == supplierQuotationId
                    select spp;
        // Null, empty or whitespace search text leaves the query unfiltered. When text is given,
        // the inner join also drops prices whose product row is missing.
        if (!string.IsNullOrWhiteSpace(searchText))
        {
            // Prices whose product name or number holds the search text.
            query = from spp in query
                    join p in _productRepository.Table on spp.ProductId equals p.Id
                    where p.ProductName.Contains(searchText) || p.ProductNo.Contains(searchText)
                    select spp;
        }

        // Ordering by Id before paging keeps the contents of each page the same from one call to
        // the next.
        query = query.OrderBy(spp => spp.Id);

        // The lambda ignores its argument and hands the repository the filtered, ordered query,
        // which is then paged by pageIndex and pageSize.
        return await _supplierProductPriceRepository.GetAllPagedAsync(func => query, pageIndex, pageSize, false, true);
    }
}
