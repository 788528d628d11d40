using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Services.Products.Parameters;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;

namespace Ellevik.Services.Products
{
    /// <summary>
    /// Product category attribute service
    /// </summary>
    public class ProductCategoryAttributeService : IProductCategoryAttributeService
    {
        #region Fields
        private readonly IRepository<ProductCategoryAttribute> _repository;
        private readonly IStaticCacheManager _staticCacheManager;
        #endregion

        #region Ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductCategoryAttributeService"/> class
        /// </summary>
        /// <param name="productCategoryAttributeRepository">Product category attribute repository</param>
        public ProductCategoryAttributeService(IRepository<ProductCategoryAttribute> productCategoryAttributeRepository, IStaticCacheManager staticCacheManager)
        {
            this._repository = productCategoryAttributeRepository;
            this._staticCacheManager = staticCacheManager;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Inserts a product category attribute
        /// </summary>
        /// <param name="entity">Product category attribute</param>
        public async Task InsertAsync(ProductCategoryAttribute entity)
        {
            // A value for the switch only makes sense with a switch attribute, so it is blanked
            // when SwitchProductAttributeId is 0.
            if (entity.SwitchProductAttributeId == 0)
                entity.SwitchProductAttributeValue = "";

            await _repository.InsertAsync(entity);
        }

        /// <summary>
        /// Inserts a product category attribute
        /// </summary>
        /// <param name="productAttributeName">product attribute name</param>
        /// <param name="productCategoryId">Product category id</param>
        public async Task<int> InsertAsync(string productAttributeName, int productCategoryId)
        {
            // A blank or whitespace name inserts nothing and returns 0, which callers can treat as
            // "not created".
            if (string.IsNullOrWhiteSpace(productAttributeName))
                return 0;

            var productAttribute = new ProductCategoryAttribute
            {
                Name = productAttributeName,
                ProductCategoryId = productCategoryId
            };

            await InsertAsync(productAttribute);

            // Returns the Id assigned during the insert.
            return productAttribute.Id;
        }

        /// <summary>
        /// Updates the product category attribute
        /// </summary>
        /// <param name="entity">Product category attribute</param>
        public async Task UpdateAsync(ProductCategoryAttribute entity)
        {
            // Same rule as on insert: no switch attribute means an empty switch value.
            if (entity.SwitchProductAttributeId == 0)
                entity.SwitchProductAttributeValue = "";

            await _repository.UpdateAsync(entity);
        }

        /// <summary>
        /// Updates the product category attribute
        /// </summary>
        /// <param name="entities">Product category attribute list</param>
        public virtual async Task UpdateAsync(IList<ProductCategoryAttribute> entities)
        {
            // The list overload writes the entities as given. It does not blank
            // SwitchProductAttributeValue.
            await _repository.UpdateAsync(entities);
        }

        /// <summary>
        /// Updates the product category attribute
        /// </summary>
        /// <param name="productAttributeId">Product category attribute id</param>
        /// <param name="productAttributeName">product attribute name</param>
        /// <param name="productCategoryId">Product category id</param>
        public async Task<bool> UpdateAsync(int productAttributeId, string productAttributeName, int productCategoryId)
        {
            // Returns false for an unknown id. Only Name and ProductCategoryId are changed, and
            // the save goes through the single-entity update so the switch rule still applies.
            var productAttribute = await _repository.GetByIdAsync(productAttributeId);
            if (productAttribute == null)
                return false;

            productAttribute.Name = productAttributeName;
            productAttribute.ProductCategoryId = productCategoryId;
            await UpdateAsync(productAttribute);

            return true;
        }

        /// <summary>
        /// Deletes a product category attribute
        /// </summary>
        /// <param name="entity">Product category attribute</param>
        public async Task DeleteAsync(ProductCategoryAttribute entity)
        {
            await _repository.DeleteAsync(entity);
        }

        /// <summary>
        /// Gets a product category attribute
        /// </summary>
        /// <param name="id">Product category attribute id</param>
        /// <returns>Product category attribute</returns>
        public async Task<ProductCategoryAttribute> GetEntityByIdAsync(int id)
        {
            return await _repository.GetByIdAsync(id, cache => null);
        }

        /// <summary>
        /// Gets a product category attribute by gid
        /// </summary>
        /// <param name="gid">Product category attribute gid</param>
        /// <returns>Product category attribute</returns>
        public async Task<ProductCategoryAttribute> GetProductCategoryAttributeByGuidAsync(Guid gid)
        {
            // Guid.Empty never identifies a record, so null is returned without touching the cache
            // or database.
            if (gid == Guid.Empty)
                return null;

            // The "N" format gives 32 hex digits without hyphens. Every gid therefore maps to the
            // same key text however it was formatted.
            var key = _staticCacheManager.PrepareKeyForDefaultCache(EllevikProductDefaults.ProductCategoryAttributeByGidKey, gid.ToString("N"));

            return await _staticCacheManager.GetAsync(key, async () =>
            {
                var query = from c in _repository.Table
                            where c.Gid == gid
                            select c;

                return await query.FirstOrDefaultAsync();
            });
        }

        /// <summary>
        /// Gets a product category attribute by key
        /// </summary>
        /// <param name="key">Product category attribute key</param>
        /// <returns>Product category attribute</returns>
        public async Task<ProductCategoryAttribute> GetProductCategoryAttributeByKeyAsync(string key)
        {
            // Null or empty keys return null without a query.
            if (string.IsNullOrEmpty(key))
                return null;

            // The lookup value is lowercased. Stored keys are compared against that lowercase
            // form.
            key = key.ToLower();

            var query = from c in _repository.Table
                        where c.Key.Equals(key)
                        select c;

            return await query.FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets product category attributes
        /// </summary>
        /// <param name="productCategoryId">Product category id</param>
        /// <param name="overrideListDisplay">override list display property</param>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="showHidden">A value indicating whether to show hidden records</param>
        public async Task<IPagedList<ProductCategoryAttribute>> GetPagedListAsync(int productCategoryId, bool? overrideListDisplay = null,
            int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            // A productCategoryId of 0 or less applies no category filter. A null
            // overrideListDisplay applies no ListDisplay filter. The default pageSize of
            // int.MaxValue returns everything in one page.
            var query = _repository.Table;

            if (productCategoryId > 0)
                query = query.Where(pa => pa.ProductCategoryId == productCategoryId);

            if (overrideListDisplay.HasValue)
                query = query.Where(pa => pa.ListDisplay == overrideListDisplay.Value);

            query = query.OrderBy(pa => pa.DisplayOrder);

            return await query.ToPagedListAsync(pageIndex, pageSize);
        }

        /// <summary>
        /// Gets product category attributes
        /// </summary>
        /// <param name="productCategoryId">Product category id</param>
        /// <returns>List of product category attributes</returns>
        public async Task<IList<ProductCategoryAttribute>> GetListByProductCategoryIdAsync(int productCategoryId)
        {
            // No range check here. Category 0 matches only rows stored with ProductCategoryId 0,
            // unlike GetListAsync, where 0 means every category.
            var query = from bd in _repository.Table
                        where bd.ProductCategoryId == productCategoryId
                        orderby bd.DisplayOrder
                        select bd;
            return await query.ToListAsync();
        }

        /// <summary>
        /// Gets product category attributes
        /// </summary>
        /// <param name="productCategoryId">Product category id</param>
        /// <param name="overrideListDisplay">override list display property</param>
        public async Task<IList<ProductCategoryAttribute>> GetListAsync(int productCategoryId, bool? overrideListDisplay = null)
        {
            // Same filters and DisplayOrder sorting as the paged list, without paging.
            var query = _repository.Table;

            if (productCategoryId > 0)
                query = query.Where(pa => pa.ProductCategoryId == productCategoryId);

            if (overrideListDisplay.HasValue)
                query = query.Where(pa => pa.ListDisplay == overrideListDisplay.Value);

            query = query.OrderBy(pa => pa.DisplayOrder);

            return await query.ToListAsync();
        }
        #endregion
    }
}
