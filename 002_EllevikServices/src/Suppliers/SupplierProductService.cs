/*
 * Keeps the rows that link suppliers to products. Insert, update, delete and get-by-id pass
 * straight to the supplier-product repository. The list queries filter that table by supplier or
 * product id, and the paged query also joins products to keep only published, non-deleted ones.
 * Saving rebuilds a product's supplier set from GUID strings by deleting links that are missing
 * from the set and inserting new ones, looking suppliers up through the supplier service. The
 * dropdown builder turns a product's links into items that show the localized supplier name and
 * carry the supplier GUID.
 */
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Linq;

namespace Ellevik.Services.Suppliers;

/// <summary>
/// 供應商服務
/// </summary>
public class SupplierProductService : ISupplierProductService
{
    private readonly IRepository<SupplierProduct> _supplierProductRepository;
    private readonly IRepository<Product> _productRepository;
    private readonly ISupplierService _supplierService;
    private readonly ILocalizationService _localizationService;

    public SupplierProductService(IRepository<SupplierProduct> supplierProductRepository
        , IRepository<Product> productRepository
        , ISupplierService supplierService
        , ILocalizationService localizationService)
    {
        _supplierProductRepository = supplierProductRepository;
        _productRepository = productRepository;
        _supplierService = supplierService;
        _localizationService = localizationService;
    }

    /// <summary>
    /// 新增資料表
    ///</summary>
    public virtual async Task InsertAsync(SupplierProduct entity)
    {
        await _supplierProductRepository.InsertAsync(entity);
    }

    /// <summary>
    /// 更新資料表
    ///</summary>
    public virtual async Task UpdateAsync(SupplierProduct entity)
    {
        await _supplierProductRepository.UpdateAsync(entity);
    }

    /// <summary>
    /// 刪除產品供應商
    ///</summary>
    public virtual async Task DeleteAsync(SupplierProduct entity)
    {
        await _supplierProductRepository.DeleteAsync(entity);
    }

    /// <summary>
    /// 依照id取得entity
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public virtual async Task<SupplierProduct> GetEntityByIdAsync(int id)
    {
        return await _supplierProductRepository.GetByIdAsync(id, cache => null);
    }

    /// <summary>
    /// A supplierId of zero or less means all suppliers, and a productCategoryId of 0 means any
    /// category. The default pageSize of int.MaxValue puts every row on one page.
    /// </summary>
    public virtual async Task<IPagedList<SupplierProduct>> GetListBySupplierIdAsync(int supplierId, int productCategoryId = 0, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue)
    {
        var query = _supplierProductRepository.Table;
        if (supplierId > 0)
        {
            query = query.Where(sp => sp.SupplierId == supplierId);
        }
        // The inner join also drops links whose product row does not exist.
        query = from sp in query
                join p in _productRepository.Table
                on sp.ProductId equals p.Id
                where (p.ProductCategoryId == productCategoryId || productCategoryId == 0)
                && p.Published && !p.Deleted
                select sp;
        // A null, empty or whitespace search text skips the name and product-number filter.
        if (!string.IsNullOrWhiteSpace(searchText))
        {
            query = from sp in query
                    join p in _productRepository.Table
                    on sp.ProductId equals p.Id
                    where p.ProductName.Contains(searchText) || p.ProductNo.Contains(searchText)
                    select sp;
        }
        // A fixed order by Id keeps page contents stable between requests.
        query = query.OrderBy(sp => sp.Id);
        // The callback ignores its argument and returns the prepared query, so the repository only
        // applies the paging.
        return await _supplierProductRepository.GetAllPagedAsync(func =>
        {
            return query;
        }, pageIndex, pageSize);
    }

    public virtual async Task<IList<SupplierProduct>> GetListByProductIdAsync(int productId)
    {
        var query = _supplierProductRepository.Table.Where(sp => sp.ProductId == productId).OrderBy(sp => sp.Id);
        return await query.ToListAsync();
    }

    public virtual async Task<IList<SupplierProduct>> GetListByProductIdsAsync(int[] productIds)
    {
        // An empty array returns an empty list without querying the database.
        if (productIds.Length == 0)
        {
            return [];
        }
        var query = _supplierProductRepository.Table.Where(sp => productIds.Contains(sp.ProductId)).OrderBy(sp => sp.Id);
        return await query.ToListAsync();
    }

    public virtual async Task SaveSupplierProductAsync(Product product, string[] supplierGids)
    {
        // The product's existing links are loaded once and used both to decide deletions and to
        // avoid inserting duplicate links.
        var dbEntities = await GetListByProductIdAsync(product.Id);
        var supplierProducts = dbEntities.ToList();
        foreach (var supplierProduct in supplierProducts)
        {
            var supplier = await _supplierService.GetEntityByIdAsync(supplierProduct.SupplierId);
            // ToString("N") gives 32 lowercase hex digits without hyphens, and string Contains
            // compares exactly, so incoming gids in another format or in uppercase cause the link
            // to be deleted.
            if (!supplierGids.Contains(supplier.Gid.ToString("N")))
            {
                await DeleteAsync(supplierProduct);
            }
        }
        foreach (var gid in supplierGids)
        {
            // Guid.Parse throws FormatException on a malformed string.
            var supplier = await _supplierService.GetSupplierByGuidAsync(Guid.Parse(gid));
            // A new row is inserted only when the product has no link to this supplier yet.
            var supplierProduct = supplierProducts.Find(sp => sp.SupplierId == supplier.Id);
            if(supplierProduct == null)
            {
                var entity = new SupplierProduct()
                {
                    SupplierId = supplier.Id,
                    ProductId = product.Id
                };
                await InsertAsync(entity);
            }
        }
    }

    public virtual async Task<IList<SelectListItem>> GetSupplierListByProductIdAsync(int productId)
    {
        var query = _supplierProductRepository.Table.Where(sp => sp.ProductId == productId).OrderBy(sp => sp.Id);
        // Each link looks up its supplier twice, once for the localized name and once for the
        // GUID. Value uses the same "N" format that SaveSupplierProductAsync compares against, so
        // the selected values can be passed back to it unchanged.
        return await query.SelectAwait(async sp => new SelectListItem()
        {
            Text = await _localizationService.GetLocalizedAsync(await _supplierService.GetEntityByIdAsync(sp.SupplierId), s => s.SupplierName),
            Value = (await _supplierService.GetEntityByIdAsync(sp.SupplierId)).Gid.ToString("N")
        }).ToListAsync();
    }
}
