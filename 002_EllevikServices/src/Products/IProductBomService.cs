/*
 * Declares management of ProductBom rows. Each row links a parent product to a component product
 * under a product category BOM id. A decimal number defaults to 1 on the upsert and save methods.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Services.Products;

public interface IProductBomService
{
    Task InsertAsync(ProductBom entity);

    Task UpdateAsync(ProductBom entity);

    Task InsertOrUpdateAsync(ProductBom entity);

    Task InsertOrUpdateProductBomAsync(int parentProductId, int productCategoryBomId, int productId,
        decimal number = 1);

    Task DeleteAsync(ProductBom entity);

    Task<ProductBom> GetEntityByIdAsync(int id);

    /// <summary>
    /// Note the argument order: category BOM id first, parent product id second.
    /// </summary>
    Task<ProductBom> GetProductBomByCategoryBomIdAsync(int productCategoryBomId, int parentProductId);

    Task<IList<ProductBom>> GetListAsync(int parentProductId);

    /// <summary>
    /// Takes a clearCache flag that is false by default.
    /// </summary>
    Task<IList<ProductBom>> CalculateSubProductBomListAsync(int parentProductId,
        bool clearCache = false);

    /// <summary>
    /// Goes the other way from GetListAsync: given a component product, it returns the rows that
    /// use it.
    /// </summary>
    Task<IList<ProductBom>> GetParentProductListAsync(int productId);

    /// <summary>
    /// Unlike InsertOrUpdateProductBomAsync, this also takes a string key.
    /// </summary>
    Task SaveProductBomAsync(int parentProductId, int productCategoryBomId, string key, int productId,
        decimal number = 1);

    Task UpdateKeysAsync(string key, string original_key);
}
