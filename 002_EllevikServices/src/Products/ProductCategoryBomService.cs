using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Products
{
    /// <summary>
    /// Product category bom service
    /// </summary>
    public class ProductCategoryBomService : IProductCategoryBomService
    {
        #region Fields

        private readonly IRepository<ProductCategoryBom> _productCategoryBomRepository;
        private readonly IProductCategoryService _productCategoryService;


        #endregion

        #region Ctor

        public ProductCategoryBomService(IRepository<ProductCategoryBom> productCategoryBomRepository, IProductCategoryService productCategoryService
           )
        {
            _productCategoryBomRepository = productCategoryBomRepository;
            _productCategoryService = productCategoryService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Inserts a category bom
        /// </summary>
        /// <param name="entity">categoryBom</param>
        public async Task InsertAsync(ProductCategoryBom entity)
        {
            await _productCategoryBomRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Updates the category bom
        /// </summary>
        /// <param name="entity">categoryBom</param>
        public async Task UpdateAsync(ProductCategoryBom entity)
        {
            await _productCategoryBomRepository.UpdateAsync(entity);
        }

        /// <summary>
        /// Updates the category boms
        /// </summary>
        /// <param name="entities">categoryBoms</param>
        public virtual async Task UpdateAsync(IList<ProductCategoryBom> entities)
        {
            await _productCategoryBomRepository.UpdateAsync(entities);
        }

        /// <summary>
        /// Deletes a category bom
        /// </summary>
        /// <param name="entity">categoryBom</param>
        public async Task DeleteAsync(ProductCategoryBom entity)
        {
            await _productCategoryBomRepository.DeleteAsync(entity);
        }


        /// <summary>
        /// Gets a categoryBom 
        /// </summary>
        /// <param name="id">CategoryBom identifier</param>
        /// <returns>Category bom</returns>
        public async Task<ProductCategoryBom> GetEntityByIdAsync(int id)
        {
            return await _productCategoryBomRepository.GetByIdAsync(id, cache => default);
        }

        /// <summary>
        /// Gets a categoryBom by name
        /// </summary>
        /// <param name="categoryBomName">CategoryBom name</param>
        /// <returns>Category bom</returns>
        public async Task<ProductCategoryBom> GetProductCategoryBomByNameAsync(string categoryBomName)
        {
            // First non-deleted BOM whose name matches, or null when none does.
            return await _productCategoryBomRepository.Table.Where(cb => !cb.Deleted).Where(cb => cb.Name.Equals(categoryBomName)).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets a product category bom collection
        /// </summary>
        /// <param name="pageIndex">Page index</param>
        /// <param name="pageSize">Page size</param>
        /// <param name="showHidden"> Whether to show hidden records</param>
        /// <returns>Product category bom collection</returns>
        public async Task<IPagedList<ProductCategoryBom>> GetPagedListAsync(int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            // Deleted rows are excluded. Ordering by DisplayOrder then Id keeps page boundaries
            // stable between calls. The default page size returns everything in one page.
            return await _productCategoryBomRepository.Table.Where(m => !m.Deleted).OrderBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToPagedListAsync(pageIndex, pageSize);
        }

        /// <summary>
        /// Gets all categoryBoms
        /// </summary>
        /// <returns>CategoryBoms</returns>
        public async Task<IList<ProductCategoryBom>> GetListAsync()
        {
            var query = from cb in _productCategoryBomRepository.Table
                        where !cb.Deleted
                        orderby cb.DisplayOrder, cb.Id
                        select cb;

            return await query.ToListAsync();
        }

        /// <summary>
        /// 获取BOM配置列表.
        /// </summary>
        /// <param name="productCategoryId">产品ID.</param>
        public async Task<IList<ProductCategoryBom>> GetListAsync(int productCategoryId)
        {
            // With the BOM feature off, callers get a new empty list, not null.
            if (!ProductFeatures.ProudctBomSuport())
                return new List<ProductCategoryBom>();

            // Only direct parts of this category. Rows with equal DisplayOrder have no set order
            // here, because there is no Id tie-breaker.
            return await _productCategoryBomRepository.Table.Where(cb => cb.ParentProductCategoryId == productCategoryId)
                                                            .Where(cb => !cb.Deleted)
                                                            .OrderBy(cb => cb.DisplayOrder)
                                                            .ToListAsync();
        }


        /// <summary>
        /// 获取产品对应的BOM配置列表
        /// </summary>
        /// <param name="productCategoryId">产品ID.</param>
        /// <returns>BOM配置列表.</returns>
        public async Task<IList<ProductCategoryBom>> GetProductCategoryBomListAsync(int productCategoryId)
        {
            // Loads every non-deleted BOM row once, ordered by DisplayOrder then Id, and walks it
            // in memory, so there is no query per level. It is copied to a List because the walk
            // uses FindAll. Sibling order in the result follows that ordering.
            var bomList = await (await GetListAsync()).ToListAsync();
            return await BulidBomListByRecursiveAsync(bomList, new List<ProductCategoryBom>(), productCategoryId);
        }

        /// <summary>
        /// 获取BOM配置父级产品的sn
        /// </summary>
        /// <param name="productCategoryBomId">bom配置ID.</param>
        /// <returns>产品sn.</returns>
        public async Task<string> GetKeyByProductCategoryBomIdAsync(int productCategoryBomId)
        {
            var bom = await GetEntityByIdAsync(productCategoryBomId);
            // A missing BOM gives an empty string, not null.
            if (bom == null)
                return "";
            // The key comes from bom.ProductCategoryId, the part side of the link, not
            // ParentProductCategoryId.
            var category = await _productCategoryService.GetEntityByIdAsync(bom.ProductCategoryId);
            return category.SystemName;

        }

        // 递归查询半成品下所有的bom列表
        private async Task<IList<ProductCategoryBom>> BulidBomListByRecursiveAsync(List<ProductCategoryBom> allList, List<ProductCategoryBom> productCategoryBomList, int productCategoryId)
        {
            // Depth-first walk over the in-memory list. Each child is added and then its own parts
            // before the next sibling. Example: category 1 has parts A(2) and B(3), and 2 has part
            // C, giving A, C, B.
            var list = allList.FindAll(cb => cb.ParentProductCategoryId == productCategoryId);
            foreach (var b in list)
            {
                // A link already collected is not walked again, so circular BOM data ends.
                if (productCategoryBomList.Contains(b))
                    continue;
                // Added before recursing, so a link always precedes the links below it.
                productCategoryBomList.Add(b);
                await BulidBomListByRecursiveAsync(allList, productCategoryBomList, b.ProductCategoryId);
            }
            return productCategoryBomList;
        }


        #endregion
    }
}
