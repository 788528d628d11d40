using Ellevik.Core;
using Ellevik.Core.Domain.Contracts;
using Ellevik.Core.Domain.Purchases;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;
using Ellevik.Services.Localization;

namespace Ellevik.Services.Purchases;

/// <summary>
/// Stores and looks up purchases, filters and pages them for the purchase detail page, and builds
/// purchase numbers.
/// </summary>
public class PurchaseService : IPurchaseService
{
    #region Fields
    private readonly IRepository<Purchase> _purchaseRepository;
    private readonly IRepository<ProductCategory> _productCategoryRepository;
    private readonly IRepository<Contract> _contractRepository;
    #endregion

    #region Ctor
    public PurchaseService(IRepository<Purchase> purchaseRepository,
        IRepository<ProductCategory> productCategoryRepository,
        IRepository<Contract> contractRepository)
    {
        _purchaseRepository = purchaseRepository;
        _productCategoryRepository = productCategoryRepository;
        _contractRepository = contractRepository;
    }
    #endregion

    #region Methods
    #region CURD
    /// <summary>
    /// Inserts
    /// </summary>
    /// <param name="entity">entity</param> 
    public virtual async Task InsertAsync(Purchase entity)
    {
        // Every insert gets a new Gid, overwriting any value the caller set.
        // GetPurchaseByGuidAsync finds records by this value.
        entity.Gid = Guid.NewGuid();
        await _purchaseRepository.InsertAsync(entity);
    }
    /// <summary>
    /// Inserts
    /// </summary>
    /// <param name="entities">entities</param> 
    public virtual async Task InsertAsync(IList<Purchase> entities)
    {
        // Each item gets its own Gid before the batch goes to the repository in a single call.
        foreach(var item in entities)
        {
            item.Gid = Guid.NewGuid();
        }
        await _purchaseRepository.InsertAsync(entities);
    }
    /// <summary>
    /// Updates
    /// </summary>
    /// <param name="entity">entity</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task UpdateAsync(Purchase entity)
    {
        await _purchaseRepository.UpdateAsync(entity);
    }
    /// <summary>
    /// Updates
    /// </summary>
    /// <param name="entities">entities</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task UpdateAsync(IList<Purchase> entities)
    {
        // A null list is ignored. An empty list is still passed to the repository.
        if (entities == null)
            return;
        await _purchaseRepository.UpdateAsync(entities);
    }
    /// <summary>
    /// Deletes
    /// </summary>
    /// <param name="entity">entity</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task DeleteAsync(Purchase entity)
    {
        await _purchaseRepository.DeleteAsync(entity);
    }
    /// <summary>
    /// Deletes
    /// </summary>
    /// <param name="entities">entities</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task DeleteAsync(IList<Purchase> entities)
    {
        await _purchaseRepository.DeleteAsync(entities);

    }
    /// <summary>
    /// Gets a entit by identifier
    /// </summary>
    /// <param name="id">Identifier</param>
    /// <returns>Entity</returns>
    public virtual async Task<Purchase> GetEntityByIdAsync(int id) =>
        await _purchaseRepository.GetByIdAsync(id);

    #region GetPurchaseByGuid
    /// <summary>
    /// Gets a entit by identifier
    /// </summary>
    /// <param name="purchaseGuid">Guid</param>
    /// <returns>Entity</returns>
    public virtual async Task<Purchase> GetPurchaseByGuidAsync(Guid purchaseGuid)
    {
        // If several rows share the Gid, ordering by Id makes the lowest Id the one returned.
        var query = from p in _purchaseRepository.Table
                    where p.Gid == purchaseGuid
                    orderby p.Id
                    select p;

        var purchase = await query.FirstOrDefaultAsync();

        return purchase;
    }
    #endregion

    /// <summary>
    /// Gets a list
    /// </summary>
    /// <param name="orderId">orderId</param>
    /// <returns>entities</returns>
    public virtual async Task<IList<Purchase>> GetListAsync(int orderId) =>
        await (from p in _purchaseRepository.Table
        where p.OrderId == orderId
        orderby p.Id
        select p).ToListAsync();

    /// <summary>
    /// Gets a list
    /// </summary>
    /// <param name="orderIds">orderIds</param>
    /// <returns>entities</returns>
    public virtual async Task<IList<Purchase>> GetListAsync(int[] orderIds) =>
        await (from p in _purchaseRepository.Table
        where orderIds.Contains(p.OrderId)
        orderby p.Id
        select p).ToListAsync();
    
    /// <summary>
    /// Gets a purchase paged list for purchase detail page
    /// </summary>
    /// <param name="productCategoryId">produuct category</param>
    /// <param name="purchaseStatusId">purchase status</param>
    /// <param name="searchText">search text</param>
    /// <param name="pageIndex">Page index</param>
    /// <param name="pageSize">Page size</param>
    /// <param name="showHidden">showHidden</param>
    /// <returns>entities</returns>
    public virtual async Task<IPagedList<Purchase>> GetPagedListAsync(int productCategoryId = 0,
        int purchaseStatusId = 0, int storeId = 0, string searchText = "",
        int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
    {
        // Each filter applies only when its value is set. A storeId, category or status of zero or
        // less means no filter on it, so storeId 0 spans all stores.
        var query = _purchaseRepository.Table;

        if (storeId >0)
        {
            query = query.Where(p => p.StoreId == storeId);
        }

        if (productCategoryId > 0)
        {
            // This matches the category itself or its direct children only, not deeper levels.
            // Because this is an inner join, purchases whose category is missing, unpublished or
            // deleted are dropped.
            query = (
                from p in query
                join c in _productCategoryRepository.Table on p.ProductCategoryId equals c.Id
                select new { p, c }
            )
            .Where(x =>
                (
                    x.c.ParentProductCategoryId == productCategoryId ||
                    x.c.Id == productCategoryId
                ) &&
                x.c.Published &&
                !x.c.Deleted
            )
            .Select(x => x.p);
        }
        if (purchaseStatusId > 0)
        {
            query = query.Where(p => p.PurchaseStatusId == purchaseStatusId);
        }
        
        if (!string.IsNullOrWhiteSpace(searchText))
        {
            // This is an inner join on the contract. While search text is given, a purchase
            // without a matching contract is excluded even if its PurchaseNo matches.
            query = (
                from p in query
                join c in _contractRepository.Table on p.ContractId equals c.Id
                select new { p, c }
            )
            .Where(x =>
                x.p.PurchaseNo.Contains(searchText) ||
                x.c.ContractNo.Contains(searchText) ||
                x.c.ContractBatch.Contains(searchText)
            )
            .Select(x => x.p);
        }
        query = query.OrderByDescending(c => c.CreatedUtc);

        // The default pageSize of int.MaxValue returns every match in one page.
        return await query.ToPagedListAsync(pageIndex, pageSize);
    }    
    /// <summary>
    /// Check if a purchase exists for the product category and order
    /// </summary>
    /// <param name="productCategoryId">product category</param>
    /// <param name="orderId">OrderId</param>
    /// <returns>true/false</returns>
    public virtual async Task<bool> ExistPurchaseAsync(int productCategoryId, int orderId) =>
        await _purchaseRepository.Table.Where(p => p.ProductCategoryId == productCategoryId && p.OrderId == orderId).AnyAsync();

    /// <summary>
    /// Create purchase number
    /// </summary>
    /// <param name="productCategoryId">productCategoryId</param>
    /// <returns>purchase number</returns>
    public string CreatePurchaseNo(int productCategoryId)
    {
        // The upper bound of Random.Next is exclusive, so the suffix is 1000 to 9998 and always
        // four digits.
        var rnd = new Random().Next(1000,9999);
        
        // The format is "P", the category padded to three digits, "-", the local date as yyMMdd,
        // then the random digits. Category 7 gives "P007-" followed by ten digits. A category
        // above 999 gives a longer number. Nothing here checks that the number is unique.
        return "P" + productCategoryId.ToString("000") + "-" + DateTime.Now.ToString("yyMMdd")+ rnd.ToString();
    }

    #endregion

    #endregion
}
