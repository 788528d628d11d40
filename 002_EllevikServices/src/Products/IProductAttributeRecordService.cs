/*
 * Declares storage for ProductAttributeRecord entries, which hold string values per product. A
 * record can be fetched by product id together with either a product attribute id or a string key.
 * UpdateKeysAsync takes the new key and then original_key, the same argument pair used by the BOM,
 * display field and order product record services.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Services.Products;

public interface IProductAttributeRecordService
{
    Task InsertAsync(ProductAttributeRecord entity);

    Task UpdateAsync(ProductAttributeRecord entity);

    /// <summary>
    /// The singular and plural upserts take identical parameters, so the name alone decides which
    /// runs. productCategoryAttributeValueId defaults to 0 in both.
    /// </summary>
    Task InsertOrUpdateAttributeRecordAsync(int productId, string key, string value,
        int productCategoryAttributeValueId = 0);

    Task InsertOrUpdateAttributeRecordsAsync(int productId, string key, string value,
        int productCategoryAttributeValueId = 0);

    Task DeleteAsync(ProductAttributeRecord entity);

    Task<ProductAttributeRecord> GetEntityByIdAsync(int id);

    Task<ProductAttributeRecord> GetProductAttributeRecordAsync(int productId, int productAttributeId);

    Task<ProductAttributeRecord> GetProductAttributeRecordByKeyAsync(int productId, string key);

    Task<IList<ProductAttributeRecord>> GetListAsync(int productId);

    /// <summary>
    /// This overload takes no filter at all, unlike the product-scoped lists.
    /// </summary>
    Task<IList<ProductAttributeRecord>> GetListAsync();

    Task<IList<ProductAttributeRecord>> GetListByProductIdAsync(int productId);

    Task<IList<ProductAttributeRecord>> GetListByProductIdsAsync(int[] productIds);

    Task UpdateKeysAsync(string key, string original_key);
}
