/*
 * Declares storage for ProductDisplayField entries, listed per product category and
 * ProductDisplayFieldType. It also offers a batch update and a key rename that takes the new key,
 * then original_key.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Services.Products;

public interface IProductDisplayFieldService
{
    Task InsertAsync(ProductDisplayField entity);

    Task UpdateAsync(ProductDisplayField entity);

    Task UpdateAsync(IList<ProductDisplayField> entities);

    Task DeleteAsync(ProductDisplayField entity);

    Task<ProductDisplayField> GetEntityByIdAsync(int id);

    Task<IList<ProductDisplayField>> GetListAsync(int productCategoryId,
        ProductDisplayFieldType productDisplayFieldType);

    Task UpdateKeysAsync(string key, string original_key);
}
