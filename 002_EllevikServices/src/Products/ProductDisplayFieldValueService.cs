/*
 * Stores the per-product values of display fields, keyed by product, category BOM id and attribute
 * id, through one repository. InsertOrUpdateAttributeAsync keeps one value per key by updating the
 * lowest-Id match or inserting a new row, using this class's own InsertAsync and UpdateAsync. List
 * reads sort by Id. GetClearListAsync also takes rows that name the product as their source, while
 * DeleteListByProductIdAsync removes only rows the product owns.
 */
using Ellevik.Core;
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
    /// ProductCategoryFieldValue service
    /// </summary>
    public class ProductDisplayFieldValueService : IProductDisplayFieldValueService
    {
        #region Fields

        private readonly IRepository<ProductDisplayFieldValue> _productDisplayFieldValueRepository;

        #endregion

        #region Ctor

        public ProductDisplayFieldValueService(IRepository<ProductDisplayFieldValue> productDisplayFieldValueRepository)
        {
            _productDisplayFieldValueRepository = productDisplayFieldValueRepository;
        }

        #endregion

        #region Methods

        public async Task InsertAsync(ProductDisplayFieldValue entity)
        {
            await _productDisplayFieldValueRepository.InsertAsync(entity);
        }

		public async Task InsertOrUpdateAttributeAsync(int productId, int sourceProductId, int categoryBomId, int productAttributeId, string attributeValue)
		{
			// The query is left unexecuted, so Any and FirstOrDefault each run it against the
			// table. Ordering by Id means that, when several rows match, the lowest-Id one is
			// updated.
			var boms = _productDisplayFieldValueRepository.Table.Where(cpsv => cpsv.ProductId == productId)
					.Where(cpsv => cpsv.ProductCategoryBomId == categoryBomId)
					.Where(cpsv => cpsv.ProductAttributeId == productAttributeId).OrderBy(cpsv => cpsv.Id);

            if (boms.Any())
            {
                var bom = boms.FirstOrDefault();
                // An existing match keeps its key fields and only gets the new source product and
                // value.
                bom.SourceProductId = sourceProductId;
                bom.Value = attributeValue;
                await UpdateAsync(bom);
            }
            else
            {
                var bom = new ProductDisplayFieldValue()
                {
                    ProductId = productId,
                    SourceProductId = sourceProductId,
                    ProductCategoryBomId = categoryBomId,
                    ProductAttributeId = productAttributeId,
                    Value = attributeValue
                };

                await InsertAsync(bom);
            }

        }

		public async Task UpdateAsync(ProductDisplayFieldValue entity)
		{
			await _productDisplayFieldValueRepository.UpdateAsync(entity);
		}

		public async Task DeleteAsync(ProductDisplayFieldValue entity)
		{
			await _productDisplayFieldValueRepository.DeleteAsync(entity);
		}

        public async Task DeleteAsync(IList<ProductDisplayFieldValue> entities)
        {
            await _productDisplayFieldValueRepository.DeleteAsync(entities);
        }

		public async Task<ProductDisplayFieldValue> GetEntityByIdAsync(int id)
		{
			return await _productDisplayFieldValueRepository.GetByIdAsync(id, cache => default);
		}

		public async Task<IList<ProductDisplayFieldValue>> GetListAsync(int productId)
		{
			return await _productDisplayFieldValueRepository.Table.Where(cpav => cpav.ProductId == productId).OrderBy(cpav => cpav.Id).ToListAsync();
		}

		public async Task<IList<ProductDisplayFieldValue>> GetListAsync(int[] productIds)
		{
			// A null or empty id array returns an empty list without querying.
			if (productIds == null || productIds.Length == 0)
				return new List<ProductDisplayFieldValue>();

			return await _productDisplayFieldValueRepository.Table.Where(cpav => productIds.Contains(cpav.ProductId)).OrderBy(cpav => cpav.Id).ToListAsync();
		}

		public async Task<IPagedList<ProductDisplayFieldValue>> GetPagedListAsync(int userinfoId = 0, int customerId = 0, int pageIndex = 0, int pageSize = int.MaxValue)
		{
			// No filter is applied; the page is taken over all rows in the table.
			return await _productDisplayFieldValueRepository.Table.ToPagedListAsync(pageIndex, pageSize);
		}

        public async Task<IList<ProductDisplayFieldValue>> GetClearListAsync(int productId)
        {
            // For productId 7, this returns the rows of product 7 plus the rows of any product
            // whose SourceProductId is 7, sorted by Id.
            return await _productDisplayFieldValueRepository.Table.Where(cpav => cpav.ProductId == productId || cpav.SourceProductId == productId).OrderBy(cpav => cpav.Id).ToListAsync();
        }

        public async Task DeleteListByProductIdAsync(int productId)
        {
            // Matches on ProductId only, so rows that merely name the product as SourceProductId
            // are kept. All matches are loaded first and then removed in one batch call.
            var productDisplayFieldValues = await _productDisplayFieldValueRepository.Table.Where(pdfv => pdfv.ProductId == productId).ToListAsync();
            await DeleteAsync(productDisplayFieldValues);
        }

        #endregion
    }
}
