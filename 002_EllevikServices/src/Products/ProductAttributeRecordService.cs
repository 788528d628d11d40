/*
 * Stores key/value attribute records that belong to products, backed by repositories for the
 * records, the products and the category attributes. Writes go through InsertAsync, which upserts
 * on the product id and attribute id pair, so re-inserting an existing pair overwrites that row
 * instead of adding another. The two key-based upsert methods look up a record by product and key.
 * An empty or whitespace value deletes the record, a non-empty value updates it, and a missing
 * record is created only when a matching category attribute can be resolved. Reads filter by
 * product, key or attribute id, and most of them order by Id.
 */
using Ellevik.Core.Domain.Products;
using Ellevik.Data;

namespace Ellevik.Services.Products;

/// <summary>
/// Product attribute service
/// </summary>
public class ProductAttributeRecordService : IProductAttributeRecordService
{
    #region Fields
    private readonly IRepository<ProductAttributeRecord> _productAttributeRecordRepository;
    private readonly IRepository<Product> _productRepository;
    /// <summary>
    /// Used only in InsertOrUpdateAttributeRecordAsync, where it is joined with products to find
    /// the attribute by the product's own category.
    /// </summary>
    private readonly IRepository<ProductCategoryAttribute> _productCategoryAttributeRepository;
    /// <summary>
    /// Used only in InsertOrUpdateAttributeRecordsAsync, which resolves the attribute by key alone.
    /// </summary>
    private readonly IProductCategoryAttributeService _productCategoryAttributeService;
    #endregion
    #region Ctor
    /// <summary>
    /// Ctr
    /// </summary>
    /// <param name="productAttributeRecordRepository"></param>
    /// <param name="productRepository"></param>
    /// <param name="productCategoryAttributeRepository"></param>
    /// <param name="productCategoryAttributeService"></param>
    public ProductAttributeRecordService(
        IRepository<ProductAttributeRecord> productAttributeRecordRepository,
        IRepository<Product> productRepository,
        IRepository<ProductCategoryAttribute> productCategoryAttributeRepository,
        IProductCategoryAttributeService productCategoryAttributeService)
    {
        _productAttributeRecordRepository = productAttributeRecordRepository;
        _productRepository = productRepository;
        _productCategoryAttributeRepository = productCategoryAttributeRepository;
        _productCategoryAttributeService = productCategoryAttributeService;
    }

    /// <summary>
    /// Upserts on ProductId plus ProductAttributeId. For example, if row 7 holds product 3 and
    /// attribute 5, inserting another entity for product 3 and attribute 5 sets its Id to 7 and
    /// updates row 7. Any Id the caller set is replaced.
    /// </summary>
    public async Task InsertAsync(ProductAttributeRecord entity)
    {
        // The query is deferred, so Count and FirstOrDefault below each run it against the table.
        var existingRecord = _productAttributeRecordRepository.Table
            .Where(pav => pav.ProductId == entity.ProductId)
            .Where(pav => pav.ProductAttributeId == entity.ProductAttributeId);

        if(existingRecord.Count() > 0)
        {
            entity.Id = existingRecord.FirstOrDefault().Id;
            await _productAttributeRecordRepository.UpdateAsync(entity);
        }
        else
        {
            await _productAttributeRecordRepository.InsertAsync(entity);
        }
        
    }

    public async Task UpdateAsync(ProductAttributeRecord entity)
    {
        await _productAttributeRecordRepository.UpdateAsync(entity);
    }
    /// <summary>
    /// Matches on exact key and picks the lowest-Id record for the product. Create, update and
    /// delete all go through this service's own methods.
    /// </summary>
    public async Task InsertOrUpdateAttributeRecordAsync(
       int productId,
       string key,
       string value,
       int productCategoryAttributeValueId = 0)
    {


        if (await _productAttributeRecordRepository.Table
            .Where(pav => pav.ProductId == productId)
            .Where(pav => pav.Key.Equals(key))
            .OrderBy(pav => pav.Id).FirstOrDefaultAsync() is { } existingRecord)
        {
            // A blank value removes the attribute instead of storing an empty string.
            if (string.IsNullOrWhiteSpace(value))
            {
                // If value is null or empty, delete the value.
                await DeleteAsync(existingRecord);
            }
            else
            {
                existingRecord.Value = value;
                // Overwritten even when the caller left the default of 0.
                existingRecord.ProductCategoryAttributeValueId = productCategoryAttributeValueId;
                existingRecord.ModifiedUtc = DateTime.UtcNow;
                await UpdateAsync(existingRecord);
            }
        }
        else
        {

            // With no existing record and a blank value, nothing is written.
            if (!string.IsNullOrWhiteSpace(value))
            {

                // Joins category attributes to products on ProductCategoryId. The key must
                // therefore be defined for this product's category; if it is not, the call returns
                // without saving anything.
                if (await _productCategoryAttributeRepository.Table
                    .Join(_productRepository.Table,
                          pca => pca.ProductCategoryId,
                          p => p.ProductCategoryId,
                          (pca, p) => new { pca, p })
                    .Where(x => x.p.Id == productId && x.pca.Key.Equals(key)).Select(x => x.pca)
                    .FirstOrDefaultAsync() is
                { } productCategoryAttribute)
                {
                    var newRecord = new ProductAttributeRecord
                    {
                        ProductId = productId,
                        ProductAttributeId = productCategoryAttribute.Id,
                        Key = key,
                        Value = value,
                        ProductCategoryAttributeValueId = productCategoryAttributeValueId,
                        ModifiedUtc = DateTime.UtcNow
                    };

                    // Going through InsertAsync means that an existing record with the same
                    // attribute id but a different key is updated rather than duplicated.
                    await InsertAsync(newRecord);
                }
            }

        }
    }

    /// <summary>
    /// Same flow as InsertOrUpdateAttributeRecordAsync, with two differences. The product's records
    /// are loaded into memory and the key is matched case-insensitively with invariant culture. For
    /// a new key, the category attribute is looked up by key alone, without checking the product's
    /// category.
    /// </summary>
    public virtual async Task InsertOrUpdateAttributeRecordsAsync(
        int productId,
        string key,
        string value,
        int productCategoryAttributeValueId = 0)
    {
        // A null key throws before any lookup. An empty key is allowed through.
        ArgumentNullException.ThrowIfNull(key);
        if ((await GetListByProductIdAsync(productId))
            .FirstOrDefault(ga => ga.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase)) is
            {
            } existingAttribute)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                // If value is null or empty, delete the value.
                await DeleteAsync(existingAttribute);
            }
            else
            {
                existingAttribute.Value = value;
                existingAttribute.ProductCategoryAttributeValueId = productCategoryAttributeValueId;
                existingAttribute.ModifiedUtc = DateTime.UtcNow;
                await UpdateAsync(existingAttribute);
            }
        }
        else
        {
            // The attribute key is new. Add it if value is given.
            if (string.IsNullOrWhiteSpace(value))
                return;

            // If no category attribute has this key, the value is silently dropped.
            if (await _productCategoryAttributeService.GetProductCategoryAttributeByKeyAsync(key) is
            not { } productCategoryAttribute)
                return;

            var newAttribute = new ProductAttributeRecord
            {
                ProductId = productId,
                ProductAttributeId = productCategoryAttribute.Id,
                ProductCategoryAttributeValueId = productCategoryAttributeValueId,
                Key = key,
                Value = value,
                ModifiedUtc = DateTime.UtcNow
            };
            await InsertAsync(newAttribute);

        }
    }

    public async Task DeleteAsync(ProductAttributeRecord entity)
    {
        await _productAttributeRecordRepository.DeleteAsync(entity);
    }
    public async Task<ProductAttributeRecord> GetEntityByIdAsync(int id)
    {
        return await _productAttributeRecordRepository.GetByIdAsync(id, cache => null);
    }
    /// <summary>
    /// Returns the first match for the pair, or null if there is none.
    /// </summary>
    public async Task<ProductAttributeRecord> GetProductAttributeRecordAsync(int productId, int productAttributeId)
    {
        return await _productAttributeRecordRepository.Table
            .Where(pav => pav.ProductId == productId)
            .Where(pav => pav.ProductAttributeId == productAttributeId).FirstOrDefaultAsync();
    }
    public virtual async Task<ProductAttributeRecord> GetProductAttributeRecordByKeyAsync(int productId, string key)
    {
        return await _productAttributeRecordRepository.Table
            .Where(par => par.ProductId == productId && par.Key.Equals(key)).OrderByDescending(par => par.Id)
            .FirstOrDefaultAsync();
    }

    public async Task<IList<ProductAttributeRecord>> GetListAsync(int productId)
    {
        return await _productAttributeRecordRepository.Table
            .Where(pav => pav.ProductId == productId)
            .OrderBy(pav => pav.Id).ToListAsync();
    }

    /// <summary>
    /// Loads every record in the table, ordered by Id.
    /// </summary>
    public async Task<IList<ProductAttributeRecord>> GetListAsync()
    {
        return await _productAttributeRecordRepository.Table
            .OrderBy(pav => pav.Id).ToListAsync();
    }

    public async Task<IList<ProductAttributeRecord>> GetListByProductIdAsync(int productId)
    {
        // Product id 0 yields null rather than an empty list, so callers must check for null.
        if (productId == 0)
            return null;
        return await _productAttributeRecordRepository.Table
            .Where(pav => pav.ProductId == productId)
            .OrderBy(pav => pav.Id).ToListAsync();
    }

    public async Task<IList<ProductAttributeRecord>> GetListByProductIdsAsync(int[] productIds)
    {
        // A null or empty id array returns an empty list without querying.
        if (productIds == null || productIds.Length == 0)
            return new List<ProductAttributeRecord>();
        return await _productAttributeRecordRepository.Table
            .Where(pav => productIds.Contains(pav.ProductId))
            .OrderBy(pav => pav.Id).ToListAsync();
    }

    /// <summary>
    /// Renames a key across all products by setting Key on every record whose key exactly equals
    /// original_key. With no matches, an empty batch is passed to UpdateAsync.
    /// </summary>
    public virtual async Task UpdateKeysAsync(string key, string original_key)
    {
        var list = await _productAttributeRecordRepository.Table.Where(m => m.Key.Equals(original_key)).OrderBy(m => m.Id).ToListAsync();
        foreach (var p in list)
        {
            p.Key = key;
        }

        // The modified records are saved in a single batch update.
        await _productAttributeRecordRepository.UpdateAsync(list, false);

    }



    #endregion
}
