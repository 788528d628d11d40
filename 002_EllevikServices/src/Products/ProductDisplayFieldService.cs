/*
 * Reads and writes display field rows through one repository; each row is tied to a product
 * category and a field type. Single and batch writes pass straight through. The list query filters
 * by category and type and sorts by DisplayOrder. UpdateKeysAsync renames a Key on every row that
 * carries it.
 */
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Products
{
    /// <summary>
    /// ProductCategoryField service
    /// </summary>
    public class ProductDisplayFieldService : IProductDisplayFieldService
    {
        #region Fields

        private readonly IRepository<ProductDisplayField> _productDisplayFieldRepository;

        #endregion

        #region Ctor

        public ProductDisplayFieldService(IRepository<ProductDisplayField> productDisplayFieldRepository)
        {
            _productDisplayFieldRepository = productDisplayFieldRepository;
        }

        #endregion

        #region Methods

        public async Task InsertAsync(ProductDisplayField entity)
        {
            await _productDisplayFieldRepository.InsertAsync(entity);
        }

        public async Task UpdateAsync(ProductDisplayField entity)
        {
            await _productDisplayFieldRepository.UpdateAsync(entity);
        }

        public virtual async Task UpdateAsync(IList<ProductDisplayField> entities)
        {
            await _productDisplayFieldRepository.UpdateAsync(entities);
        }

        public async Task DeleteAsync(ProductDisplayField entity)
        {
            await _productDisplayFieldRepository.DeleteAsync(entity);
        }

        public async Task<ProductDisplayField> GetEntityByIdAsync(int id)
        {
            return await _productDisplayFieldRepository.GetByIdAsync(id, cache => default);
        }

        /// <summary>
        /// The enum is cast to int because rows store the type as ProductDisplayFieldTypeId. Only
        /// fields of that one category and type are returned.
        /// </summary>
        public async Task<IList<ProductDisplayField>> GetListAsync(int productCategoryId, ProductDisplayFieldType productDisplayFieldType)
        {
            return await _productDisplayFieldRepository.Table
                    .Where(pdf => pdf.ProductCategoryId == productCategoryId)
                    .Where(pdf => pdf.ProductDisplayFieldTypeId == (int)productDisplayFieldType)
                    .OrderBy(pdf => pdf.DisplayOrder).ToListAsync();
        }


        /// <summary>
        /// Loads every row whose Key equals original_key, in any category, sets each to key and
        /// saves them in one batch update. For example, original_key "colour" with key "color"
        /// renames all "colour" rows. With no match, an empty list is passed to the repository.
        /// </summary>
        public virtual async Task UpdateKeysAsync(string key, string original_key)
        {
            var keys = await _productDisplayFieldRepository.Table.Where(m => m.Key.Equals(original_key)).OrderBy(m => m.Id).ToListAsync();
            foreach (var key1 in keys)
            {
                key1.Key = key;
            }

            await _productDisplayFieldRepository.UpdateAsync(keys, false);
        }

        #endregion 
    }
}
