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
    /// Product bom service
    /// </summary>
    public class ProductBomService : IProductBomService
    {
        #region Fields
        /// <summary>
        /// Used only to drop bom rows whose parent product is flagged Deleted when looking up
        /// parents.
        /// </summary>
        private readonly IRepository<ProductBom> _repository;
        private readonly IRepository<Product> _productRepository;
        private readonly IProductCategoryBomService _productCategoryBomService;
        private readonly IStaticCacheManager _staticCacheManager;
        #endregion

        #region Ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductBomService"/> class
        /// </summary>
        /// <param name="productBomRepository">Product bom repository</param>
        public ProductBomService(IRepository<ProductBom> productBomRepository, IRepository<Product> productRepository, 
            IProductCategoryBomService productCategoryBomService, IStaticCacheManager staticCacheManager)
        {
            this._repository = productBomRepository;
            this._productRepository = productRepository;
            this._productCategoryBomService = productCategoryBomService;
            this._staticCacheManager = staticCacheManager;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Inserts a product bom
        /// </summary>
        /// <param name="entity">Product bom</param>
        public async Task InsertAsync(ProductBom entity)
        {
            await _repository.InsertAsync(entity);
        }

        /// <summary>
        /// Updates a product bom
        /// </summary>
        /// <param name="entity">Product bom</param>
        public async Task UpdateAsync(ProductBom entity)
        {
            await _repository.UpdateAsync(entity);
        }

        /// <summary>
        /// Inserts or updates a product bom
        /// </summary>
        /// <param name="entity">Product bom</param>
        public async Task InsertOrUpdateAsync(ProductBom entity)
        {
            // A bom slot is identified by the parent product plus the category bom. If several
            // rows share a slot, only the one with the lowest Id is updated.
            var query = from bd in _repository.Table
                        where bd.ParentProductId == entity.ParentProductId && bd.ProductCategoryBomId == entity.ProductCategoryBomId
                        orderby bd.Id
                        select bd;
            if (!query.Any())
            {
                //insert
                await this.InsertAsync(entity);
            }
            else
            {
                //update
                var productBom = query.FirstOrDefault();

                // On update only the component and its count change. Key and the slot identity
                // keep their stored values.
                productBom.ProductId = entity.ProductId;
                productBom.Number = entity.Number;
                await this.UpdateAsync(productBom);
            }
        }

        /// <summary>
        /// Inserts or updates a product bom
        /// </summary>
        /// <param name="parentProductId">Parent product id</param>
        /// <param name="productCategoryBomId">Product category bom id</param>
        /// <param name="productId">Product id</param>
        /// <param name="number">Product count</param>
        public async Task InsertOrUpdateProductBomAsync(int parentProductId, int productCategoryBomId, int productId,
            decimal number = 1)
        {
            // A productId of 0 means the slot should be empty. An existing row is deleted, and no
            // row is created when none exists.
            var query = from pb in _repository.Table
                        where pb.ParentProductId == parentProductId && pb.ProductCategoryBomId == productCategoryBomId
                        orderby pb.Id
                        select pb;
            var productBom = await query.FirstOrDefaultAsync();
            if (productBom != null)
            {
                // Only the lowest-Id row of the slot is removed. Any other rows for the same slot
                // stay.
                if (productId == 0)
                {
                    //uninstall
                    await this.DeleteAsync(productBom);
                }
                else
                {
                    //update
                    productBom.ProductId = productId;
                    productBom.Number = number;
                    await this.UpdateAsync(productBom);
                }
            }
            else
            {
                // Nothing is stored for an empty slot, so there is nothing to insert or remove.
                if (productId == 0)
                    return;

                //insert
                productBom = new ProductBom
                {
                    ParentProductId = parentProductId,
                    ProductCategoryBomId = productCategoryBomId,
                    ProductId = productId,
                    Key = await this._productCategoryBomService.GetKeyByProductCategoryBomIdAsync(productCategoryBomId),
                    Number = number
                };
                // Key comes from the category bom on insert only. Later updates through this
                // method leave it as first written.
                await this.InsertAsync(productBom);
            }
        }

        /// <summary>
        /// Deletes a product bom
        /// </summary>
        /// <param name="entity">Product bom</param>
        public async Task DeleteAsync(ProductBom entity)
        {
            await _repository.DeleteAsync(entity);
        }

        /// <summary>
        /// Gets a product bom
        /// </summary>
        /// <param name="id">Product bom id</param>
        /// <returns>Product bom</returns>
        public async Task<ProductBom> GetEntityByIdAsync(int id)
        {
            return await _repository.GetByIdAsync(id, cache => null);
        }

        /// <summary>
        /// Gets a product bom by product category bom id
        /// </summary>
        /// <param name="productCategoryBomId">Product category bom id</param>
        /// <param name="parentProductId">Parent product id</param>
        /// <returns>Product bom</returns>
        public async Task<ProductBom> GetProductBomByCategoryBomIdAsync(int productCategoryBomId, int parentProductId)
        {
            // Id 0 never names a slot, so the lookup returns null without querying.
            if (productCategoryBomId == 0 || parentProductId == 0)
                return null;

            var query = from pb in _repository.Table
                        where pb.ProductCategoryBomId == productCategoryBomId && pb.ParentProductId == parentProductId
                        orderby pb.Id
                        select pb;
            return await query.FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets a list of product bom
        /// </summary>
        /// <param name="parentProductId">Parent product id</param>
        /// <returns>List of product bom</returns>
        public async Task<IList<ProductBom>> GetListAsync(int parentProductId)
        {
            var query = from pb in _repository.Table
                        where pb.ParentProductId == parentProductId
                        orderby pb.Id
                        select pb;
            return await query.ToListAsync();
        }

        /// <summary>
        /// Calculate sub product bom list
        /// </summary>
        /// <param name="parentProductId">Parent product id</param>
        /// <param name="clearCache">True to clear the cache; otherwise false</param>
        /// <returns>List of product bom</returns>
        public async Task<IList<ProductBom>> CalculateSubProductBomListAsync(int parentProductId, bool clearCache = false)
        {
            // Cached per parent product. The full descendant list is kept under that parent's key.
            var key = _staticCacheManager.PrepareKeyForDefaultCache(EllevikProductDefaults.ProductSubProductBomCacheKey,
                parentProductId);

            // Only this parent's entry is removed. The nested calls pass no clearCache, so
            // descendants' cached lists are reused as they are.
            if (clearCache)
                await _staticCacheManager.RemoveAsync(key);

            return await _staticCacheManager.GetAsync(key, async () =>
            {
                var subProductBomList = new List<ProductBom>();

                var query = from bd in _repository.Table
                            where bd.ParentProductId == parentProductId
                            orderby bd.Id
                            select bd;

                // With no rows, an empty list is returned and cached under the key.
                if (!query.AnySafe())
                    return subProductBomList;

                var pbList = await query.ToListAsync();

                // The result is depth-first. Each row is followed by the rows of its own
                // component's bom. This relies on no product appearing among its own descendants,
                // or the recursion never ends.
                foreach (var item in pbList)
                {
                    subProductBomList.Add(item);
                    // Union keeps the existing order and drops items already present under
                    // ProductBom's default equality.
                    subProductBomList = subProductBomList.Union(await CalculateSubProductBomListAsync(item.ProductId)).ToList();
                }

                return subProductBomList;
            });
        }

        /// <summary>
        /// Gets parent product bom list
        /// </summary>
        /// <param name="productId">Product id</param>
        /// <returns> List of product bom</returns>
        public async Task<IList<ProductBom>> GetParentProductListAsync(int productId)
        {
            // Reverse lookup: every bom row that uses this product, skipping rows whose parent
            // product is Deleted.
            var query = from pb in _repository.Table
                        join p in _productRepository.Table on pb.ParentProductId equals p.Id
                        where pb.ProductId == productId && !p.Deleted
                        orderby pb.Id
                        select pb;
            return await query.ToListAsync();
        }

        /// <summary>
        /// Saves a product bom; deletes it when no product is given
        /// </summary>
        /// <param name="parentProductId">Parent product id</param>
        /// <param name="productCategoryBomId">Product category bom id</param>
        /// <param name="key">Product bom key</param>
        /// <param name="productId">Product id</param>
        /// <param name="number">Product count</param>
        public virtual async Task SaveProductBomAsync(int parentProductId, int productCategoryBomId, string key, int productId,
            decimal number = 1)
        {
            // The lookup returns null for a zero parent or category bom id. In that case a
            // positive productId always inserts a new row.
            var productBom = await GetProductBomByCategoryBomIdAsync(productCategoryBomId, parentProductId);
            // A productId of zero or less clears the slot. A missing row with no product is left
            // alone.
            if (productId > 0)
            {
                if (productBom == null)
                {
                    //insert
                    productBom = new ProductBom
                    {
                        ProductCategoryBomId = productCategoryBomId,
                        ParentProductId = parentProductId,
                        Key = key,
                        ProductId = productId,
                        Number = number
                    };
                    await InsertAsync(productBom);
                }
                else
                {
                    //update
                    productBom.ProductId = productId;
                    productBom.Number = number;
                    await UpdateAsync(productBom);
                }
            }
            else if (productBom != null)
            {
                //uninstall
                await DeleteAsync(productBom);
            }
        }

        /// <summary>
        /// Replaces a product bom key
        /// </summary>
        /// <param name="key">New key</param>
        /// <param name="original_key">Original key</param>
        public virtual async Task UpdateKeysAsync(string key, string original_key)
        {
            // Renames the key on every bom row that carries the original key. With no matches, an
            // empty list is passed to the update.
            var query = from pb in _repository.Table
                        where pb.Key.Equals(original_key)
                        orderby pb.Id
                        select pb;
            var productBoms = await query.ToListAsync();

            foreach (var productBom in productBoms)
                productBom.Key = key;

            await _repository.UpdateAsync(productBoms);
        }
        #endregion
    }
}
