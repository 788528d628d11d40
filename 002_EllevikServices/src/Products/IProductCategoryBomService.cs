/*
 * Declares storage and lookup for ProductCategoryBom entries. Entries are found by id or name and
 * listed in full, per product category, or paged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Services.Products;

public interface IProductCategoryBomService
{
    Task InsertAsync(ProductCategoryBom entity);

    Task UpdateAsync(ProductCategoryBom entity);

    Task UpdateAsync(IList<ProductCategoryBom> entities);

    Task DeleteAsync(ProductCategoryBom entity);

    Task<ProductCategoryBom> GetEntityByIdAsync(int id);

    Task<ProductCategoryBom> GetProductCategoryBomByNameAsync(string categoryBomName);

    Task<IPagedList<ProductCategoryBom>> GetPagedListAsync(int pageIndex = 0,
        int pageSize = int.MaxValue, bool showHidden = false);

    Task<IList<ProductCategoryBom>> GetListAsync();

    /// <summary>
    /// This and GetProductCategoryBomListAsync both take a product category id and return the same
    /// type, so only the name tells them apart.
    /// </summary>
    Task<IList<ProductCategoryBom>> GetListAsync(int productCategoryId);

    Task<IList<ProductCategoryBom>> GetProductCategoryBomListAsync(int productCategoryId);

    /// <summary>
    /// Maps a product category BOM id to a string key.
    /// </summary>
    Task<string> GetKeyByProductCategoryBomIdAsync(int productCategoryBomId);
}
