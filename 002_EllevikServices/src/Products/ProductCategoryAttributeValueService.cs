using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Unicode;
using System.Threading.Tasks;

namespace Ellevik.Services.Products
{
    /// <summary>
    /// Product category attribute value service
    /// </summary>
    public class ProductCategoryAttributeValueService : IProductCategoryAttributeValueService
    {
        #region Fields

        private readonly IRepository<ProductCategoryAttributeValue> _productCategoryAttributeValueRepository;
       

        #endregion

        #region Ctor

        public ProductCategoryAttributeValueService(IRepository<ProductCategoryAttributeValue> productCategoryAttributeValueRepository
           )
        {
            _productCategoryAttributeValueRepository = productCategoryAttributeValueRepository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inserts a category attribute
        /// </summary>
        /// <param name="entity">Category attribute</param>
        public async Task InsertAsync(ProductCategoryAttributeValue entity)
        {
            // The string is passed as the exception's parameter name, not as its message.
            if (entity == null)
                throw new ArgumentNullException("Insert ProductCategoryAttributeValue");

            await _productCategoryAttributeValueRepository.InsertAsync(entity);
        }

        /// <summary>
        /// 更新a category attribute
        /// </summary>
        /// <param name="entity">Category attribute</param>
        public async Task UpdateAsync(ProductCategoryAttributeValue entity)
        {
            // Same null guard as insert, so a null entity never reaches the repository.
            if (entity == null)
                throw new ArgumentNullException("Update ProductCategoryAttributeValue");

            await _productCategoryAttributeValueRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// 更新category attribute
        /// </summary>
        /// <param name="entities">Category attributes</param>
        public virtual async Task UpdateAsync(IList<ProductCategoryAttributeValue> entities)
        {
            await _productCategoryAttributeValueRepository.UpdateAsync(entities);
        }

        /// <summary>
        /// 删除category attribute
        /// </summary>
        /// <param name="entity">Category attribute</param>
        public async Task DeleteAsync(ProductCategoryAttributeValue entity)
        {
            if (entity == null)
                throw new ArgumentNullException("Delete ProductCategoryAttributeValue");

            await _productCategoryAttributeValueRepository.DeleteAsync(entity);
        }

        /// <summary>
        /// Gets a category attribute 
        /// </summary>
        /// <param name="id">Category attribute identifier</param>
        /// <returns>Category attribute</returns>
        public async Task<ProductCategoryAttributeValue> GetEntityByIdAsync(int id)
        {
            // The cache-key callback returns default instead of building a key for this id.
            return await _productCategoryAttributeValueRepository.GetByIdAsync(id, cache => default);
        }


        /// <summary>
        /// Gets a category attribute List
        /// </summary>
        /// <param name="productCategoryAttributeId">productCategoryAttributeId</param>
        public async Task<IList<ProductCategoryAttributeValue>> GetListAsync(int productCategoryAttributeId)
        {
           // Values of one attribute, ordered by DisplayOrder with Id as tie-breaker so equal
           // display orders still come back in a fixed order. An attribute with no values gives an
           // empty list.
           return await _productCategoryAttributeValueRepository.Table.Where(c => c.ProductAttributeId == productCategoryAttributeId).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToListAsync();
        }

        /// <summary>
        /// Deletes a category attribute value
        /// </summary>
        /// <param name="productCategoryAttributeId">productCategoryAttributeId</param>
        public async Task DeleteByProductAttributeId(int productCategoryAttributeId)
        {
           // The query is not run here. ToListAsync on the next line executes it against the
           // table.
           var productCategoryAttributeValueList =  _productCategoryAttributeValueRepository.Table.Where(c => c.ProductAttributeId == productCategoryAttributeId);
            await _productCategoryAttributeValueRepository.DeleteAsync(await productCategoryAttributeValueList.ToListAsync());
        }

        #endregion
    }
}
