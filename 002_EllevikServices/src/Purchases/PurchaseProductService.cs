/*
 * Stores and reads PurchaseProduct records, each tied to a parent Purchase through PurchaseId, by
 * way of two repositories set once in the constructor. Write methods pass a single entity or a
 * list straight to the PurchaseProduct repository. Read methods build LINQ queries over the
 * repository table, filter by purchase id and order by Id. One lookup joins to the Purchase table
 * so it can match on the parent's product category.
 */
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Data;
using System.Collections.Generic;
using System.Linq;
using Ellevik.Core.Caching;

namespace Ellevik.Services.Purchases;

public class PurchaseProductService : IPurchaseProductService
{
    #region Ctor
    private IRepository<PurchaseProduct> _purchaseProductRepository;
    private IRepository<Purchase> _purchaseRepository;

    public PurchaseProductService(IRepository<PurchaseProduct> purchaseProductRepository,IRepository<Purchase> purchaseRepository)
    {
        _purchaseProductRepository = purchaseProductRepository;
        _purchaseRepository = purchaseRepository;
    }
    #endregion
    public virtual async Task InsertAsync(PurchaseProduct entity)
    {
        await _purchaseProductRepository.InsertAsync(entity, true);
    }

    public virtual async Task InsertAsync(IList<PurchaseProduct> entities)
    {
        await _purchaseProductRepository.InsertAsync(entities, true);
    }

    public virtual async Task UpdateAsync(PurchaseProduct entity)
    {
        await _purchaseProductRepository.UpdateAsync(entity, true);
    }

    public virtual async Task UpdateAsync(IList<PurchaseProduct> entities)
    {
        await _purchaseProductRepository.UpdateAsync(entities, true);
    }
    public virtual async Task DeleteAsync(PurchaseProduct entity)
    {
        await _purchaseProductRepository.DeleteAsync(entity, true);
    }

    public virtual async Task DeleteAsync(IList<PurchaseProduct> entities)
    {
        await _purchaseProductRepository.DeleteAsync(entities, true);
    }

    public virtual async Task<PurchaseProduct> GetEntityByIdAsync(int id)
    {
        return await _purchaseProductRepository.GetByIdAsync(id);
    }

    /// <summary>
    /// pageSize defaults to int.MaxValue, so a call with no paging arguments returns every line of
    /// the purchase in one page.
    /// </summary>
    public virtual async Task<IPagedList<PurchaseProduct>> GetPagedListAsync(int purchaseId, int pageIndex = 0, int pageSize = int.MaxValue,
        bool showHidden = false)
    {
        var query = from pp in _purchaseProductRepository.Table
                    where pp.PurchaseId == purchaseId
                    orderby pp.Id
                    select pp;

        // The callback ignores its argument and returns the query built above, so the purchase
        // filter and Id ordering decide which rows the pager sees; includeDeleted is passed as
        // true.
        return await _purchaseProductRepository.GetAllPagedAsync(_ =>
        {
            return query;
        }, pageIndex, pageSize, includeDeleted:true);
    }

    public virtual async Task<IList<PurchaseProduct>> GetListAsync(int purchaseId)
    {
        return await (from pp in _purchaseProductRepository.Table
                      where pp.PurchaseId == purchaseId
                      orderby pp.Id
                      select pp).ToListAsync();
    }

    /// <summary>
    /// Runs the same query as GetListAsync(int) and returns the same rows in the same order.
    /// </summary>
    public virtual async Task<IList<PurchaseProduct>> GetEntityListAsync(int purchaseId)
    {
        return await (from pp in _purchaseProductRepository.Table
                      where pp.PurchaseId == purchaseId
                      orderby pp.Id
                      select pp).ToListAsync();
    }

    /// <summary>
    /// Matches lines whose PurchaseId is any of the given ids; an empty array matches nothing and
    /// gives an empty list.
    /// </summary>
    public virtual async Task<IList<PurchaseProduct>> GetListAsync(int[] purchaseIds)
    {
        return await (from pp in _purchaseProductRepository.Table
                      where purchaseIds.Contains(pp.PurchaseId)
                      orderby pp.Id
                      select pp).ToListAsync();
    }

    /// <summary>
    /// Finds a line by its OrderProductId, but only when its parent Purchase has the given
    /// ProductCategoryId, for example orderProductId 7 under category 3.
    /// </summary>
    public virtual async Task<PurchaseProduct> GetPurchaseProductAsync(int orderProductId, int productCategoryId)
    {
        // With no ordering, the query does not fix which row is returned when several match; it
        // yields null when none match.
        return await (from c in _purchaseProductRepository.Table
                      join c2 in _purchaseRepository.Table on c.PurchaseId equals c2.Id
                      where c.OrderProductId == orderProductId &&
                      c2.ProductCategoryId == productCategoryId
                      select c).FirstOrDefaultAsync();
    }
}
