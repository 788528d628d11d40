/*
 * Maintains a flat key/value table of product fields, one row per product, language and key, where
 * language 0 holds values that are not localized. A rebuild deletes all of a product's rows and
 * clears its cached field lists. It then writes rows from the product's own attribute records and
 * BOM entries, and copies in every row of each BOM sub-product, rebuilding a sub-product first
 * when its update flag is set. GetListAsync starts that rebuild whenever the product's update flag
 * is set, and the rebuild clears the flag and saves the product. Every field write goes through
 * InsertOrUpdateProductFieldRecordAsync, where an empty value removes a row and an unchanged value
 * writes nothing.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;
using Ellevik.Services.Products.Parameters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Ellevik.Services.Products
{
    public class ProductFieldRecordService : IProductFieldRecordService
    {
        #region Fields

        /// <summary>
        /// Rows are keyed by product, language and key; language 0 rows are returned together with
        /// the rows of any requested language.
        /// </summary>
        private readonly IRepository<ProductFieldRecord> _productFieldRecordRepository;
        /// <summary>
        /// Supplies product numbers and the per-product update flag, and saves the cleared flag at
        /// the end of a rebuild.
        /// </summary>
        private readonly IProductService _productService;
        private readonly IProductCategoryAttributeService _productCategoryAttributeService;
        private readonly IProductCategoryAttributeValueService _productCategoryAttributeValueService;
        private readonly IProductAttributeRecordService _productAttributeRecordService;
        private readonly IProductBomService _productBomService;
        private readonly ILanguageService _languageService;
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Used only to drop a product's cached field lists when its rows are rebuilt.
        /// </summary>
        private readonly IStaticCacheManager _staticCacheManager;


        #endregion

        #region Ctor

        public ProductFieldRecordService(
            IRepository<ProductFieldRecord> productFieldRecordRepository,
            IProductService productService,
            IProductCategoryAttributeService productCategoryAttributeService,
            IProductCategoryAttributeValueService productCategoryAttributeValueService,
            IProductAttributeRecordService productAttributeRecordService,
            IProductBomService productBomService,
            ILanguageService languageService,
            ILocalizationService localizationService,
            IStaticCacheManager staticCacheManager)
        {
            _productFieldRecordRepository                     = productFieldRecordRepository;
            _productService                                   = productService;
            _productCategoryAttributeService                  = productCategoryAttributeService;
            _productCategoryAttributeValueService             = productCategoryAttributeValueService;
            _productAttributeRecordService                    = productAttributeRecordService;
            _productBomService                                = productBomService;
            _languageService                                  = languageService;
            _localizationService                              = localizationService;
             _staticCacheManager = staticCacheManager;
        }

        #endregion

        //基本操作

        /// <summary>
        /// Inserts a product record key
        /// </summary>
        /// <param name="entity">Product Record key</param>
        public async Task InsertAsync(ProductFieldRecord entity)
        {
                await _productFieldRecordRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Updates the product record key
        /// </summary>
        /// <param name="entity">Product Record key</param>
        public async Task UpdateAsync(ProductFieldRecord entity)
        {
             await _productFieldRecordRepository.UpdateAsync(entity);         
        }

        /// <summary>
        /// 指定される製品IDと言語IDに基づいて、製品フィールド記録が論理的に挿入または更新されます。もし記録が存在しない場合、新しい記録が挿入されます。存在する場合は、指定された値で記録が更新されます。もし指定された値が空の場合、記録は削除されます。また、挿入または更新の操作が行われた際に、必要に応じて説明も更新されます。
        /// </summary>
        public async Task InsertOrUpdateProductFieldRecordAsync(int productId, int languageId, string key, string value, string description)
        {
            // The lookup lowercases key before matching, so "Color" and "color" find the same row.
            var productFieldRecord = await GetProductFieldRecordByKeyAsync(productId, languageId, key);
            if (productFieldRecord == null)
            {
                // With no existing row, an empty or null value stores nothing, so blank sources
                // never create rows.
                if (string.IsNullOrEmpty(value)) return;
                productFieldRecord = new ProductFieldRecord() { ProductId = productId, LanguageId = languageId, Key = key, Value = value, Description = description };
                await InsertAsync(productFieldRecord);
            }
            else
            {
                // An equal value returns at once, so a changed description alone is not saved; the
                // comparison is ordinal and case-sensitive, so stored "Red" and new "red" still
                // lead to an update.
                if (productFieldRecord.Value.Equals(value))
                    return;
                else
                {
                    // An existing row whose new value is empty or null is deleted rather than
                    // blanked; this is how a missing BOM product (null ProductNo) or an empty
                    // localized name removes a key.
                    if (string.IsNullOrEmpty(value))
                        await DeleteAsync(productFieldRecord);
                    else
                    {
                        productFieldRecord.Value = value;
                        productFieldRecord.Description = description;
                        await UpdateAsync(productFieldRecord);
                    }
                }
            }
        }

        /// <summary>
        /// Insert or update product field record
        /// </summary>
        public async Task BatchInsertOrUpdateAsync(int productId)
        {
            //導出產品欄位資料庫
            var listProductFieldRecords = (await GetPagedListAsync(productId, 0, 0, int.MaxValue, false)).ToList();
            // The list above was read with languageId 0 and pageSize int.MaxValue, so it holds the
            // product's rows in every language; deleting them first keeps keys whose sources are
            // gone from surviving the rebuild.
            await DeleteAsync(listProductFieldRecords);

            // The cached field lists for this product (in every language) are dropped so readers
            // do not get rows from before the rebuild.
             await _staticCacheManager.RemoveByPrefixAsync(EllevikProductDefaults.ProductFieldListByProductIdPrefix, productId);

            //取得產品
            var product = await _productService.GetEntityByIdAsync(productId);        

            //導出 ProductFieldRecord
            await SaveProductFieldsAsync(productId);

            //紀錄BOM子產品的所有的Key與值
            await SaveProductBomFieldsAsync(productId);

            //所有的欄位值已經更新完成
            product.UpdateFieldRecord = false;         
            // The flag is cleared only after both save steps finish, so if either throws, the flag
            // stays set and the next GetListAsync retries the rebuild.
            await _productService.UpdateAsync(product);
        }

        /// <summary>
        /// 刪除指定的ProductFieldRecord實體。
        /// </summary>
        public async Task DeleteAsync(ProductFieldRecord entity)
        {
            await _productFieldRecordRepository.DeleteAsync(entity);           
        }

        /// <summary>
        /// 刪除product field record
        /// </summary>
        /// <param name="entities">Product Record key</param>
        public async Task DeleteAsync(List<ProductFieldRecord> entities, bool publishEvent = true)
        {
            await _productFieldRecordRepository.DeleteAsync(entities, publishEvent);
        }

        /// <summary>
        /// 根據指定的ProductFieldRecord ID來獲取相應的ProductFieldRecord實體。
        /// </summary>
        public async Task<ProductFieldRecord> GetEntityByIdAsync(int id)
        {
            return await _productFieldRecordRepository.GetByIdAsync(id, cache => default);
        }

        /// <summary>
        /// 根據指定的製品ID、語言id與索引值，獲取相應的屬性值記錄。
        /// </summary>
        public async Task<ProductFieldRecord> GetProductFieldRecordByKeyAsync(int productId, int languageId, string key)
        {
            // Only the argument is lowercased here; the comparison uses the stored key as it is.
            key = key.ToLower();
            var productFieldRecord = await _productFieldRecordRepository.Table
                                                     .Where(pr => pr.ProductId == productId)
                                                     .Where(pr => pr.LanguageId == languageId)
                                                     .Where(pr => pr.Key.Equals(key))
                                                     .FirstOrDefaultAsync();
            return productFieldRecord;
        }

        /// <summary>
        /// 分頁取得產品欄位記錄
        /// </summary>
        /// <param name="productId">產品ID</param>
        /// <param name="languageId">語言ID</param>
        /// <returns>產品欄位記錄</returns>
        public async Task<IPagedList<ProductFieldRecord>> GetPagedListAsync(int productId = 0, int languageId = 0,
            int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            var records = _productFieldRecordRepository.Table;

            // A productId of 0 applies no product filter, so rows of every product are paged.
            if (productId > 0)
                records = records.Where(pr => pr.ProductId == productId);

            // A positive languageId keeps that language's rows plus the neutral language 0 rows.
            if (languageId > 0)
                records = records.Where(pr => pr.LanguageId == languageId || pr.LanguageId==0);

            // Descending language order places language-specific rows before neutral ones; for
            // languageId 2 the page holds rows of language 2, then rows of language 0.
            records = records.OrderByDescending(pr => pr.LanguageId);

            return await records.ToPagedListAsync(pageIndex, pageSize, false);
        }

        /// <summary>
        /// 根據指定的產品ID獲取相應的屬性值記錄。
        /// </summary>
        public async Task<List<ProductFieldRecord>> GetListAsync(int productId, int languageId = 0)
        {
            //依照父產品的更新欄位函式判斷BOM是否有第一層子產品曾經更新過欄位。如有更新過，更新ProductFieldRecord產品欄位列表
            if (await _productService.GetUpdateFieldRecordAsync(productId))
                await BatchInsertOrUpdateAsync(productId);

            // This query runs after any rebuild triggered above, so it reads the fresh rows; with
            // languageId 0 no language filter applies and rows of every language come back, newest
            // Id first within each language.
            var records = _productFieldRecordRepository.Table.Where(pr => pr.ProductId == productId);
            if (languageId > 0)
                records = records.Where(pr => pr.LanguageId == languageId || pr.LanguageId == 0);

            records = records.OrderByDescending(pr => pr.LanguageId)
                .ThenByDescending(pr => pr.Id);

            return await records.ToListAsync();
        }

        /// <summary>
        /// 變更所有的Keys
        /// </summary>
        /// <param name="key">新的Key名稱</param>
        /// <param name="original_key">舊的Key名稱</param>
        public virtual async Task UpdateKeysAsync(string key, string original_key)
        {
            // The match on original_key is exact across every product and language, with no
            // lowercasing, and every matching row is renamed in one repository update.
            var query = from m in _productFieldRecordRepository.Table
                        where m.Key.Equals(original_key)
                        orderby m.Id
                        select m;

            var entities = await query.ToListAsync();
            foreach (var entity in entities)
                entity.Key = key;

             await _productFieldRecordRepository.UpdateAsync(entities, false);
        }

        /// <summary>
        /// 產生單一產品屬性欄位清單
        /// </summary>
        /// <param name="productId">產品ID</param>
        private async Task SaveProductFieldsAsync(int productId)
        {
            // Fetched once and reused for every dropdown attribute below.
            var languages = await _languageService.GetAllLanguagesAsync();

           // The same BOM list call that SaveProductBomFieldsAsync makes; here only each entry's
           // key and product number are used.
           var productBoms = await _productBomService.CalculateSubProductBomListAsync(productId, true);

            //導出產品屬性記錄欄位
            var productAttributeRecords = (await _productAttributeRecordService.GetListByProductIdAsync(productId)).ToList();
            foreach (var productAttributeRecord in productAttributeRecords)
            {
                //若產品類別屬性值不為0，判斷為下拉式類別，需歸屬到多語欄位
                if (productAttributeRecord.ProductCategoryAttributeValueId > 0)
                {
                    // Dropdown values are stored per language, so any neutral row for the key is
                    // removed; otherwise a language 0 row would be returned next to the localized
                    // row for the same key.
                    var neutralFieldRecord = await GetProductFieldRecordByKeyAsync(productId, 0, productAttributeRecord.Key);
                    if (neutralFieldRecord != null)
                        await DeleteAsync(neutralFieldRecord);

                    var productCategoryAttribute = await _productCategoryAttributeValueService.GetEntityByIdAsync(productAttributeRecord.ProductCategoryAttributeValueId);
                    foreach (var language in languages)
                    {
                        // Each language gets the value's localized name under the same key; an
                        // empty name for a language leaves that language without a row.
                        var productCategoryAttributeValue_content = await _localizationService.GetLocalizedAsync(productCategoryAttribute, x => x.Name, language.Id);
                        await InsertOrUpdateProductFieldRecordAsync(productId,  language.Id, productAttributeRecord.Key, productCategoryAttributeValue_content, "productAttributeRecord,productId=" + productAttributeRecord.ProductId);
                    }
                }
                else
                {
                    // Free-text values are written once under language 0, so the language filters
                    // return them for every language.
                    var productAttributeRecord_content = productAttributeRecord.Value;

                    var productCategoryAttriube = await _productCategoryAttributeService.GetEntityByIdAsync(productAttributeRecord.ProductAttributeId);

                    await InsertOrUpdateProductFieldRecordAsync(productId,  0, productAttributeRecord.Key, productAttributeRecord_content, "productAttributeRecord,productId=" + productAttributeRecord.ProductId);
                }
            }

            foreach (var productBom in productBoms) //取出已儲存的產品BOM編號寫入productField記錄檔
            {
                // Each BOM entry's key maps to the BOM product's ProductNo, and the description
                // records which BOM product supplied it.
                var bomProduct = await _productService.GetEntityByIdAsync(productBom.ProductId);
                await InsertOrUpdateProductFieldRecordAsync(productId, 0, productBom.Key, bomProduct.ProductNo, "productBom,productId=" + productBom.ProductId);

            }
        }
        /// <summary>
        /// 產生單一產品的所有BOM子產品屬性值資料
        /// </summary>
        /// <param name="productId">父產品的產品ID</param>
        private async Task SaveProductBomFieldsAsync(int productId)
        {
            // The BOM list is walked in two passes so direct children are written last.
            var productBoms = (await _productBomService.CalculateSubProductBomListAsync(productId, true)).ToList();

            // First pass: entries whose parent is not this product, meaning deeper BOM levels.
            foreach (var productBom in productBoms.FindAll(m => m.ParentProductId != productId))
            {
                var bomProduct = await _productService.GetEntityByIdAsync(productBom.ProductId);
                // A BOM product that cannot be loaded gives a null value, which removes or skips
                // the key.
                await InsertOrUpdateProductFieldRecordAsync(productId, 0, productBom.Key, bomProduct?.ProductNo, "【SaveProductBomFieldsAsync】bomProduct_ProductNo,productId=" + productBom.ProductId);

                var bomProductId = productBom.ProductId;

                // A flagged sub-product is rebuilt first, recursing into this method for its own
                // BOM, so its rows are current before they are copied.
                if (await _productService.GetUpdateFieldRecordAsync(bomProductId))
                {
                    await BatchInsertOrUpdateAsync(bomProductId);
                }

                // With languageId 0 this returns the sub-product's rows in all languages; each is
                // copied under its own LanguageId, so localized values stay localized in the
                // parent.
                var bomProductFieldRecords = await GetListAsync(bomProductId);
                foreach (var record in bomProductFieldRecords)
                {
                    await InsertOrUpdateProductFieldRecordAsync(productId, record.LanguageId, record.Key, record.Value, "【SaveProductBomFieldsAsync】productFieldRecord,productId=" + record.ProductId);
                }
            }
            // Second pass: direct children. Because they are written after deeper levels, a shared
            // key and language ends with the child's value; a grandchild "color"="Blue" followed
            // by a child "color"="Red" leaves "Red" on the parent.
            foreach (var productBom in productBoms.FindAll(m => m.ParentProductId == productId)) //再掃第一層子BOM的值
            {
                var bomProduct = await _productService.GetEntityByIdAsync(productBom.ProductId);
                await InsertOrUpdateProductFieldRecordAsync(productId, 0, productBom.Key, bomProduct?.ProductNo, "【SaveProductBomFieldsAsync】bomProduct_ProductNo,productId=" + productBom.ProductId);

                var bomProductId = productBom.ProductId;

                if (await _productService.GetUpdateFieldRecordAsync(bomProductId))
                {
                    await BatchInsertOrUpdateAsync(bomProductId);
                }

                // This also covers a direct child that is flagged but has no BOM of its own, since
                // GetListAsync rebuilds it before reading.
                var bomProductFieldRecords = await GetListAsync(bomProductId); //子產品值

                foreach (var record in bomProductFieldRecords)
                {
                    // Rows already written with the same value in the first pass are left
                    // untouched by the equality check in InsertOrUpdateProductFieldRecordAsync.
                    await InsertOrUpdateProductFieldRecordAsync(productId, record.LanguageId, record.Key, record.Value, "【SaveProductBomFieldsAsync】productFieldRecord,productId=" + record.ProductId);
                }
            }

        }

    }
}
