/*
 * Manages Product rows: it creates and looks them up, runs several paged searches, checks product
 * numbers and names, keeps stock and locked-stock counts, works out a lead-based cost and
 * generates new product numbers. Many methods start from the product repository's Table and narrow
 * it with Where clauses or Joins against attribute records, field records, BOM rows and
 * customer-product links, then read it as a list or a page. Product trees are walked through
 * productBomService.CalculateSubProductBomListAsync by three private recursive helpers that gather
 * ids, parameters or display fields, and the first occurrence of a key wins. Product-by-guid
 * lookups, parameter dictionaries and field lists are held in the static cache manager, keyed by
 * guid, by product id, or by product id and language.
 */
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Brands;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Customers;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Domain.Suppliers;
using Ellevik.Data;
using Ellevik.Services.Brands;
using Ellevik.Services.Common;
using Ellevik.Services.Common.Parameters;
using Ellevik.Services.Localization;
using Ellevik.Services.Products.Parameters;
using Ellevik.Services.Suppliers;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Services.Products
{
    public class ProductService:IProductService
    {
        #region Fields

        /// <summary>
        /// The repositories are queried directly for filters and joins; the injected services
        /// handle single-entity lookups, BOM expansion, offers, currencies, localization and
        /// caching.
        /// </summary>
        private readonly IRepository<Product> productRepository;
        private readonly IRepository<ProductAttributeRecord> productAttributeRecordRepository;
        private readonly IRepository<ProductBom> productBomRepository;
        private readonly IRepository<CustomerProduct> customerProductRepository;
        private readonly IRepository<ProductFieldRecord> productFieldRecordRepository;
        private readonly IProductCategoryService productCategoryService;
        private readonly IBrandService brandService;
        private readonly IProductCategoryBomService productCategoryBomService;
        private readonly IProductCategoryAttributeService productCategoryAttributeService;
        private readonly IProductCategoryAttributeValueService productCategoryAttributeValueService;

        private readonly IProductAttributeRecordService productAttributeRecordService;
        private readonly IProductBomService productBomService;
        private readonly ICurrencyService currencyService;
        private readonly ISupplierProductService supplierProductService;
        private readonly ISupplierProductPriceService supplierProductPriceService;
        private readonly ISupplierQuotationService supplierQuotationService;
        /// <summary>
        /// Supplies the running serials that GenerateNewProductNoAsync turns into product numbers.
        /// </summary>
        private readonly ISequenceNumberService sequenceNumberService;
        private readonly ILocalizationService localizationService;
        /// <summary>
        /// Holds the product-by-guid, parameter dictionary and field-list entries, with keys built
        /// by PrepareKeyForDefaultCache from EllevikProductDefaults templates.
        /// </summary>
        private readonly IStaticCacheManager staticCacheManager;
        /// <summary>
        /// Supplies the working language for GetProductFieldListByCacheAsync and
        /// GetProductParametersAsync.
        /// </summary>
        private readonly IWorkContext workContext;

        #endregion

        #region Ctor

        public ProductService(
            IRepository<Product> productRepository,
            IRepository<ProductAttributeRecord> productAttributeRecordRepository,
            IRepository<ProductBom> productBomRepository,    
            IRepository<CustomerProduct> customerProductRepository,
            IRepository<ProductFieldRecord> productFieldRecordRepository,
            IProductCategoryService productCategoryService,
            IBrandService brandService,
            IProductCategoryBomService productCategoryBomService,
            IProductCategoryAttributeService productCategoryAttributeService,
            IProductCategoryAttributeValueService productCategoryAttributeValueService,
            IProductAttributeRecordService productAttributeRecordService,
            IProductBomService productBomService,
            ICurrencyService currencyService,
            ISupplierProductService supplierProductService,
            ISupplierProductPriceService supplierProductPriceService,
            ISupplierQuotationService supplierQuotationService,
            ISequenceNumberService sequenceNumberService,     
            ILocalizationService localizationService,
            IStaticCacheManager staticCacheManager,
            IWorkContext workContext
            )
        {
            this.productRepository = productRepository;
            this.productAttributeRecordRepository = productAttributeRecordRepository;
            this.productBomRepository = productBomRepository;
            this.customerProductRepository = customerProductRepository;
            this.productFieldRecordRepository = productFieldRecordRepository;
            this.productCategoryService = productCategoryService;
            this.brandService = brandService;
            this.productCategoryBomService = productCategoryBomService;
            this.productCategoryAttributeService = productCategoryAttributeService;
            this.productCategoryAttributeValueService = productCategoryAttributeValueService;

            this.productAttributeRecordService = productAttributeRecordService;
            this.productBomService = productBomService;
            this.currencyService = currencyService;
            this.supplierProductService = supplierProductService;
            this.supplierProductPriceService = supplierProductPriceService;
            this.supplierQuotationService = supplierQuotationService;
            this.sequenceNumberService = sequenceNumberService;    
            this.localizationService = localizationService;
            this.staticCacheManager = staticCacheManager;
            this.workContext = workContext;
        }

        #endregion

        #region ProductRepository

        /// <summary>
        /// Overwrites whatever the caller put in Gid, Published, Deleted and both timestamps: a
        /// fresh Gid, published, not deleted, and the current UTC time for creation and
        /// modification alike.
        /// </summary>
        public virtual async Task InsertAsync(Product entity)
        {
            entity.Gid = Guid.NewGuid();
            entity.Published = true;
            entity.Deleted = false;
            entity.ModifiedUtc = DateTime.UtcNow;
            entity.CreatedUtc = DateTime.UtcNow;
            await productRepository.InsertAsync(entity);
        }

        /// <summary>
        /// Insert products
        /// </summary>
        /// <param name="entities">entities</param>
        public virtual async Task InsertAsync(IList<Product> entities)
        {
            // An empty list returns without touching the repository. Unlike the single-entity
            // overload, these entities are inserted as given, with no Gid or timestamps stamped
            // here.
            if(entities.Count==0)
                return;

            await productRepository.InsertAsync(entities);
        }

        /// <summary>
        /// Returns the first non-deleted product with this number in this category, taking the
        /// lowest Id when several match, and creates one only when none exists. brandId therefore
        /// matters only for a new row, and an existing product keeps its own brand.
        /// </summary>
        public async Task<Product> InsertOrUpdateProductAsync(string productNo, int productCategoryId, int brandId)
        {
            var product = await productRepository.Table.Where(p=>!p.Deleted).Where(p=>p.ProductCategoryId==productCategoryId).Where(p=>p.ProductNo.Equals(productNo)).OrderBy(p=>p.Id).FirstOrDefaultAsync();
            if (product != null)
                return product;

            // InsertAsync overwrites the Gid, Published, Deleted and timestamp values set here.
            // The values this initializer actually contributes are ProductNo, ProductCategoryId,
            // BrandId and DisplayOrder 20.
            product = new Product
            {
                Gid = new Guid(),
                ProductNo = productNo,
                ProductCategoryId = productCategoryId,
                BrandId = brandId,
                Published = true,
                Deleted = false,
                DisplayOrder = 20,
                ModifiedUtc = DateTime.UtcNow,
                CreatedUtc = DateTime.UtcNow,
            };
            await InsertAsync(product);
            return product;
        }

        /// <summary>
        /// Updates the product
        /// </summary>
        /// <param name="entity">entity</param>
        public virtual async Task UpdateAsync(Product entity)
        {
            await productRepository.UpdateAsync(entity,true);
        }

        /// <summary>
        /// Updates the products
        /// </summary>
        /// <param name="entities">entities</param>
        public virtual async Task UpdateAsync(IList<Product> entities)
        {
            if (entities.Count == 0)
                return;

            await productRepository.UpdateAsync(entities);
        }


        /// <summary>
        /// Deleted the product
        /// </summary>
        /// <param name="entity">entity</param>
        public async Task DeleteAsync(Product entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            await productRepository.DeleteAsync(entity);
        }

        public async Task<Product> GetEntityByIdAsync(int id)
        {
            // The cache-key delegate returns default, so how the lookup is cached is left to the
            // repository's handling of that key.
            var product= await productRepository.GetByIdAsync(id, cache => default);
            return product;
        }

        public async Task<Product> GetProductByGuidAsync(Guid productGuid)
        {
            // An empty guid returns null before any cache key is built.
            if (productGuid == Guid.Empty)
                return null;

            // The key embeds the guid in "N" format, which is 32 hex digits with no hyphens.
            var key = staticCacheManager.PrepareKeyForDefaultCache(EllevikProductDefaults.ProductByGuidCacheKey, productGuid.ToString("N"));

            return await staticCacheManager.GetAsync(key, async () =>
            {
                // The deleted filter runs inside the cache factory, so the cached value already
                // leaves out deleted products.
                return await productRepository.Table.Where(c => c.Gid == productGuid).Where(m => !m.Deleted).FirstOrDefaultAsync();

            });
        }

        public async Task<Product> GetProductByNoAsync(string productNo)
        {
            if (string.IsNullOrEmpty(productNo))
                return null;

            // This has no deleted or category filter, unlike GetProductByProductNoAsync, so a
            // deleted row with the same number can be returned.
            var entity = await productRepository.Table.Where(p=>p.ProductNo.Equals(productNo)).FirstOrDefaultAsync();
            return entity;
        }

        public async Task<IPagedList<Product>> GetPagedListAsync(int productCategoryId = 0, int? brandId = null, string searchText = "",
            bool showWarehouseProduct = false, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false, SortType sortType = SortType.Default)
        {
            var query = productRepository.Table.Where(p=>!p.Deleted);

            if (!showHidden)
            {
                query = query.Where(p => p.Published);
            }

            //filter by productCategoryId
            if (productCategoryId > 0)
            {
                // The category filter covers the category together with its sub-categories, as
                // GetSubCategoryListAsync returns them when passed true.
                var productCategoryIds = (await productCategoryService.GetSubCategoryListAsync(productCategoryId, true)).Select(c => c.Id).ToArray();
                query = query.Where(p => productCategoryIds.Contains(p.ProductCategoryId));
            }

            //filter by brandId
            if (brandId.HasValue)
                query = query.Where(p => p.BrandId == brandId);

            // Text search falls back in up to three steps, each starting from baseQuery, which
            // holds every earlier filter but no text. Step one matches a name or number containing
            // the text, step two a brand whose name equals the text, step three any attribute
            // record value containing it. A later step runs only when the one before it found
            // nothing.
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                var baseQuery = query;
                query = query.Where(p => p.ProductName.Contains(searchText) || p.ProductNo.Contains(searchText));

                // Any() runs a database query right here rather than being deferred, so each
                // fallback costs an extra round trip.
                if (!query.Any())
                {
                    var brand = await brandService.GetBrandByNameAsync(searchText);
                    if (brand != null)
                    {
                        query = baseQuery.Where(p => p.BrandId == brand.Id);
                    }
                }

                if (!query.Any())
                {
                    // The join yields one row per matching attribute record, so a product with
                    // several matching values appears several times until Distinct collapses them.
                    query = baseQuery.Join(productAttributeRecordRepository.Table, q => q.Id, pav => pav.ProductId, (q, pav) => new { q, pav }).Where(h => h.pav.Value.Contains(searchText)).Select(h => h.q);
                }
            }

            // The default order is DisplayOrder ascending, then most recently modified first. For
            // example, of two products with DisplayOrder 20, the one modified later is listed
            // first.
            query = sortType switch
            {
                SortType.IdAsc => query.OrderBy(c => c.Id),
                SortType.IdDesc => query.OrderByDescending(c => c.Id),
                SortType.NameAsc => query.OrderBy(p => p.ProductName),
                SortType.CreatedOnDesc => query.OrderByDescending(p => p.CreatedUtc),
                _ => query.OrderBy(p => p.DisplayOrder).ThenByDescending(p => p.ModifiedUtc)
            };
            query = query.Distinct();
            // pageSize defaults to int.MaxValue, so a caller that passes no paging arguments gets
            // the whole filtered set as one page.
            var products = await query.ToPagedListAsync(pageIndex, pageSize);
            return products;
        }

        /// <summary>
        /// This variant matches the category exactly, without sub-categories, and combines with AND
        /// fixed-attribute filters, a BOM child filter, free text, a JSON field filter and a
        /// modification-time cutoff.
        /// </summary>
        public async Task<IPagedList<Product>> GetPagedListAsync2(int productCategoryId = 0, int? brandId = null, string searchText = "", string filterStr = "", bool showWarehouseProduct = false, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false, DateTime? lastUpdateTime=null,string searchText1="", string searchText2="", string searchText3="")
        {
            var baseQuery = productRepository.Table.Where(p => !p.Deleted);
            if (productCategoryId > 0)
            {
                baseQuery = baseQuery.Where(p => p.ProductCategoryId == productCategoryId);
            }
            if (brandId != null)
            {
                baseQuery = baseQuery.Where(p => p.BrandId == brandId);
            }
            if (!string.IsNullOrWhiteSpace(searchText1))
            {
                // searchText1 must equal the value of the record for attribute id 71 exactly.
                baseQuery = baseQuery.Join(productAttributeRecordRepository.Table, p => p.Id, pav => pav.ProductId, (p, pav) => new{p,pav}).Where(h=>h.pav.ProductAttributeId==71 && h.pav.Value== searchText1).Select(h=>h.p);
            }
            if (!string.IsNullOrWhiteSpace(searchText2))
            {
                // Finds the first non-deleted product in category 13 whose number starts with
                // searchText2. This query runs immediately rather than as part of the final query.
                int? searchId = productRepository.Table.Where(p => p.ProductCategoryId == 13 && p.ProductNo.StartsWith(searchText2)&& !p.Deleted).FirstOrDefault()?.Id;
                // When no such product exists, searchId is null and the comparison is false, so
                // the BOM filter is skipped and searchText2 narrows nothing. Otherwise only
                // products that list that product as a BOM child remain.
                if(searchId>0)
                baseQuery = baseQuery.Join(productBomRepository.Table, p => p.Id, pb => pb.ParentProductId, (p, pb) => new { p,pb}).Where(h => h.pb.ProductId == searchId).Select(h => h.p);
            }
            if (!string.IsNullOrWhiteSpace(searchText3))
            {
                // searchText3 only needs to be contained in the value of the record for attribute
                // id 135.
                baseQuery = baseQuery.Join(productAttributeRecordRepository.Table, p => p.Id, pav => pav.ProductId, (p, pav) => new { p, pav }).Where(h => h.pav.ProductAttributeId == 135 && h.pav.Value.Contains(searchText3)).Select(h => h.p);
            }
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                baseQuery = baseQuery.Where(p =>p.ProductName.Contains(searchText) || p.ProductNo.Contains(searchText));
            }
            if (!string.IsNullOrWhiteSpace(filterStr))
            {
                // filterStr must be a flat JSON object with string values, and malformed JSON
                // throws from JsonConvert. For example, with {"ProductNo":"AB","ProductName":""}
                // only the ProductNo filter applies, because empty values are skipped.
                var filterDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(filterStr);
                foreach (var item in filterDic)
                {
                    if (string.IsNullOrWhiteSpace(item.Value))
                        continue;
                    // Keys other than ProductNo and ProductName are ignored.
                    switch (item.Key)
                    {
                        case "ProductNo":
                            baseQuery = baseQuery.Where(p => p.ProductNo.Contains(item.Value));
                            break;
                        case "ProductName":
                            baseQuery= baseQuery.Where(p => p.ProductName.Contains(item.Value));
                            break;
                    }
                }
            }
            if (lastUpdateTime!=null)
            {
                // The cutoff is inclusive: products modified at or after lastUpdateTime stay.
                baseQuery = baseQuery.Where(p => p.ModifiedUtc >= lastUpdateTime);
            }
            if (!showHidden)
            {
                baseQuery = baseQuery.Where(p => p.Published);
            }
            baseQuery = baseQuery.OrderBy(p => p.DisplayOrder).ThenByDescending(p => p.ModifiedUtc).Distinct();
            var products = await baseQuery.ToPagedListAsync(pageIndex, pageSize);
            return products;
        }

        /// <summary>
        /// This variant filters by several brands at once and searches the name, the number and
        /// product field records.
        /// </summary>
        public async Task<IPagedList<Product>> GetPagedListAsync3(int productCategoryId = 0, int[] brandIds = null, string searchText = "", string filterStr = "", bool showWarehouseProduct = false, int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden = false)
        {
            var query = productRepository.Table.Where(p => !p.Deleted);

            
            if (!showHidden)
            {
                query = query.Where(p => p.Published);
            }
            if (productCategoryId > 0)
            {
                var topCategory = await productCategoryService.GetSubCategoryListAsync(productCategoryId,true);
                var topCategoryIds = topCategory.Select(c => c.Id).ToArray();
                query = query.Where(p => topCategoryIds.Contains(p.ProductCategoryId));
            }
            // A null array turns off the brand filter, while an empty array matches no product.
            if (brandIds!=null)
            {
                query = query.Where(p => brandIds.Contains(p.BrandId));
            }
            if (!string.IsNullOrWhiteSpace(searchText))
            {

                // This is an inner join with product field records, so while searching, a product
                // with no field record rows cannot match even by name or number. Each matching
                // field row adds a duplicate that Distinct later removes.
                query = query.Join(productFieldRecordRepository.Table, q => q.Id, pfr => pfr.ProductId, (q, pfr) => new { q, pfr }).Where(h => h.q.ProductName.Contains(searchText) || h.q.ProductNo.Contains(searchText) || h.pfr.Value.Contains(searchText)).Select(h => h.q);
            }
            query = query.OrderByDescending(p => p.ModifiedUtc).Distinct();
            var products = await query.ToPagedListAsync(pageIndex, pageSize);
            return products;
        }
        #endregion

        #region Sets
        /// <summary>
        /// Blank numbers return null, and a productCategoryId of 0 searches every category. When
        /// several products match, nothing here orders them, so which one is returned is not fixed.
        /// </summary>
        public async Task<Product> GetProductByProductNoAsync(string productNo, int productCategoryId=0)
        {
            if (string.IsNullOrWhiteSpace(productNo))
                return null;

            var query = productRepository.Table.Where(p=>!p.Deleted).Where(p => p.ProductNo.Equals(productNo));
            if (productCategoryId > 0)
            {
                query = query.Where(p => p.ProductCategoryId == productCategoryId);
            }

            return await query.FirstOrDefaultAsync();
        }

        public async Task<IList<Product>> GetListAsync(int[] productIds)
        {
            // An empty array returns an empty list without querying.
            if (productIds.Length==0)
                return new List<Product>();

            // Deleted products and unknown ids are dropped, so the result can be shorter than
            // productIds. It is ordered by Id, not by the input order.
            var query = productRepository.Table.Where(p => productIds.Contains(p.Id)).Where(p => !p.Deleted).OrderBy(p=>p.Id);
            return await query.ToListAsync();
        }

        public async Task<IList<Product>> GetListByProductNoAsync(string[] productNos)
        {
            if (productNos.Length == 0)
                return new List<Product>();

            // Each product appears once even when its number is listed twice; deleted products are
            // dropped and the result is ordered by Id.
            var query = productRepository.Table.Where(p => productNos.Contains(p.ProductNo)).Where(p => !p.Deleted).OrderBy(p=>p.Id);
            return await query.ToListAsync();
        }

        public async Task<IList<Product>> GetListBySupplierIdAsync(int supplierId)
        {
            // A supplierId of 0 returns null rather than an empty list.
            if (supplierId == 0)
                return null;

            // Loads every non-deleted product and then fetches each one's supplier links with its
            // own service call. Matches keep the newest-modified-first order.
            var query = productRepository.Table.Where(m => !m.Deleted).OrderByDescending(c => c.ModifiedUtc);

            var result = new List<Product>();
            foreach (var product in await query.ToListAsync())
            {
                if ((await supplierProductService.GetListByProductIdAsync(product.Id)).Any(sp => sp.SupplierId == supplierId))
                    result.Add(product);
            }
            return result;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Collects display fields for the product and every product below it in the BOM tree, in
        /// the working language. A field whose Name is already in the list is not added again.
        /// </summary>
        public async Task<List<ProductField>> GetProductFieldListByCacheAsync(int productId)
        {
            var productFieldList = new List<ProductField>();
            var language = await workContext.GetWorkingLanguageAsync();
            await RecursionProductBomFieldListAsync(productFieldList, productId, language.Id);
            return productFieldList;
        }

        /// <summary>
        /// Builds a flat parameter dictionary covering the product and its BOM subtree. A missing
        /// product returns null, and that check runs before the cache is consulted. The cached
        /// dictionary is keyed by product id alone.
        /// </summary>
        public async Task<Dictionary<string, object>> GetProductParametersAsync(int productId)
        {
            var language = await workContext.GetWorkingLanguageAsync();
            var product = await GetEntityByIdAsync(productId);
            if (product == null)
                return null;

            var key = staticCacheManager.PrepareKeyForDefaultCache(EllevikProductDefaults.ProductParametersByIdCacheKey,  productId);

            return await staticCacheManager.GetAsync(key, async () =>
            {
                // A category that cannot be found makes the ProductNameEnable read below throw.
                var productCategory = await productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
                var productCategoryAttributes = await productCategoryAttributeService.GetListByProductCategoryIdAsync(product.ProductCategoryId);
                var productAttributeRecords = (await productAttributeRecordService.GetListByProductIdAsync(product.Id)).ToList();
                var dic = new Dictionary<string, object>
                {
                    { "ProductNo", product.ProductNo },
                    { "CategoryName", (await productCategoryService.GetEntityByIdAsync(product.ProductCategoryId)).Name },
                };

                // ProductName and Brand are added only when the category enables them; a brand
                // that cannot be found adds an empty string.
                if (productCategory.ProductNameEnable)
                {
                    dic.Add("ProductName", product.ProductName);
                }
                if (productCategory.BrandEnable)
                {
                    var brand = await brandService.GetEntityByIdAsync(product.BrandId);
                    dic.Add("Brand", brand?.BrandName??"");
                }

                // 产品属性
                foreach (var productCategoryAttribute in productCategoryAttributes)
                {
                    // Adds one entry per attribute defined on the product's category, keyed by the
                    // control model name built from the attribute id. An attribute with no record
                    // on this product gets an empty string.
                    var key = EllevikProductDefaults.ProductCategoryAttributeControlModelName(productCategoryAttribute.Id);
                    var value = productAttributeRecords.Find(pav => pav.ProductId == product.Id && pav.ProductAttributeId == productCategoryAttribute.Id)?.Value ?? "";
                    // Keys already present are kept, both here and in the recursion, so the top
                    // product's values win over those of its BOM children.
                    if (!dic.ContainsKey(key))
                    {
                        dic.Add(key, value);
                    }
                    
                }

                //bom参数
                var productBoms = await productBomService.CalculateSubProductBomListAsync(product.Id, false);
                // Each direct BOM child goes to RecursionProductBomParametersAsync, which adds the
                // child's attributes and then goes deeper.
                foreach (var productBom in productBoms)
                {
                    await RecursionProductBomParametersAsync(dic, productBom);
                }

                return dic;

            });

            
        }

        /// <summary>
        /// 验证产品编码是否已存在
        /// </summary>
        /// <param name="productNo"></param>
        /// <returns></returns>
        public async Task<bool> CheckProductNoAsync(string productNo, int productCategoryId = 0, int productId=0)
        {
            // Returns true when another non-deleted product already uses this number.
            // productCategoryId > 0 limits the check to that category, and productId > 0 leaves
            // out the product being edited so it does not clash with itself.
            var query = productRepository.Table.Where(c => c.ProductNo.Equals(productNo)).Where(m => !m.Deleted);
            if (productCategoryId > 0)
            {
                query = query.Where(c => c.ProductCategoryId == productCategoryId);
            }
            if (productId > 0)
            {
                query = query.Where(c => c.Id != productId);
            }

            var result = await query.CountAsync() > 0;
            return result;
        }

        public async Task<bool> CheckProductNameAsync(string productName, int supplierId, int productId = 0)
        {
            // Only published, non-deleted products with exactly this name count, minus the product
            // being edited when productId > 0.
            var query = productRepository.Table.Where(c => c.ProductName.Equals(productName)).Where(c => c.Published).Where(m => !m.Deleted);

            if (productId > 0)
            {
                query = query.Where(c => c.Id != productId);
            }

            var result = await query.CountAsync() > 0;
            return result;

        }

        public async Task<int[]> GetProductAndSubIdListAsync(int productId)
        {
            // The root id comes first, followed by ids from a depth-first walk of the BOM tree,
            // each added once. Example: root 5 with children 8 and 9, where 8 also has child 9,
            // gives [5, 8, 9].
            var productIds = new List<int> { productId};
            var subProductBomList = await productBomService.CalculateSubProductBomListAsync(productId, false);
            foreach (var productBom in subProductBomList)
            {
                await RecursionProductIdsAsync(productIds, productBom);
            }
            return productIds.ToArray();
        }

        #endregion

        #region OneToMany

        /// <summary>
        /// Neither deleted nor unpublished products are filtered out. When productBom is given,
        /// only products that have productBom.ProductId as a BOM child under categoryBomId are
        /// kept; categoryBomId has no effect without productBom.
        /// </summary>
        public async Task<IList<Product>> GetListAsync2(int productCategoryId, int? brandId=null,int categoryBomId =0, ProductBom productBom =null)
        {
            var query = productRepository.Table.Where(c => c.ProductCategoryId == productCategoryId);

            if (brandId!=null)
                query = query.Where(c => c.BrandId == brandId);

            if (productBom != null)
            {
                query = query.Join(productBomRepository.Table, p=>p.Id, pb=>pb.ParentProductId, (p,pb)=>new { p,pb})
                    .Where(h=>h.pb.ProductId==productBom.ProductId && h.pb.ProductCategoryBomId== categoryBomId)
                    .Select(h=>h.p);
            }

            return await query.ToListAsync();
        }

        /// <summary>
        /// Lists products linked to the customer through customer-product rows, then narrows them
        /// by category tree, brand, BOM child and search text.
        /// </summary>
        public async Task<IPagedList<Product>> GetPageListForCustomerAsync(int customerId, int productCategoryId = 0, int? brandId = null, int bomProductId =0, string searchText = "", int pageIndex = 0, int pageSize = int.MaxValue, bool showHidden=false)
        {
            var query = productRepository.Table.Where(p => !p.Deleted);
            if (!showHidden)
            {
                query = query.Where(p => p.Published);
            }

            // This inner join drops products with no link row for customerId. Several link rows
            // for the same pair produce duplicates, which Distinct removes before paging.
            query = query.Join(customerProductRepository.Table, p => p.Id, cp => cp.ProductId, (p, cp) => new { p, cp }).Where(h => h.cp.CustomerId == customerId).Select(h => h.p);

            if(productCategoryId>0)
            {
                var productCategoryIds = (await productCategoryService.GetSubCategoryListAsync(productCategoryId, true)).Select(c => c.Id).ToArray();
                query = query.Where(p => productCategoryIds.Contains(p.ProductCategoryId));
            }

            // A null brandId compares false against 0, so a null or non-positive brandId skips the
            // brand filter.
            if (brandId > 0)
            {
                query = query.Where(p => p.BrandId == brandId);
            }

            if (bomProductId>0)
            {
                // Keeps only products whose BOM lists bomProductId as a child.
                query = query.Join(productBomRepository.Table, p => p.Id, pb => pb.ParentProductId, (p, pb) => new { p, pb }).Where(h => h.pb.ProductId == bomProductId).Select(h => h.p);
                
            }

            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Inner join with field records, so while searching, a product with no field
                // record rows cannot match even by name or number.
                query = query.Join(productFieldRecordRepository.Table, q => q.Id, pfr => pfr.ProductId, (q, pfr) => new { q, pfr }).Where(h => h.q.ProductName.Contains(searchText) || h.q.ProductNo.Contains(searchText) || h.pfr.Value.Contains(searchText)).Select(h => h.q);
            }

            query = query.OrderByDescending(p => p.ModifiedUtc).Distinct();

            var products = await query.ToPagedListAsync(pageIndex, pageSize);

            return products;
        }
        #endregion
        #region Utilities


        /// <summary>
        /// 计算产品成本
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="supplierId"></param>
        /// <param name="rate"></param>
        /// <returns></returns>
        public async Task<decimal> CalculateProductCostAsync(int productId, int supplierId, decimal rate = decimal.Zero)
        {
            // Computes a lead-based cost, stores it in ProductCost rounded to two places and
            // returns it. It returns 0 when the product is missing, when its category disables
            // costing, or when no positive cost comes out.
            var product = await GetEntityByIdAsync(productId);
            if (product == null)
                return 0;
            var productCategory = await productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
            if (!productCategory.ProductCostEnable)
                return 0;

            // The battery type comes from a field record keyed product_battery_type for language 0
            // or 1. When there is no record, the type is null and the default branch runs.
            var batteryTypeProductField = productFieldRecordRepository.Table.Where(pfr => (pfr.LanguageId==0 || pfr.LanguageId==1) && pfr.ProductId == product.Id && pfr.Key.Equals("product_battery_type")).FirstOrDefault();
            var batteryType = batteryTypeProductField?.Value;
            // A rate of zero is replaced by currency 1's rate, while a non-zero rate passed in by
            // the caller is used as it is.
            var usd = await currencyService.GetCurrencyByIdAsync(1);
            if (rate == decimal.Zero)
                rate = usd.Rate;

            decimal cost = decimal.Zero;
            // Latest offers for the lead product P-Lead-1# are read from suppliers 2 and 1. A
            // missing lead product or offer throws on the property access.
            var leadProduct = await GetProductByProductNoAsync("P-Lead-1#");
            var leadPriceCNY = (await supplierProductPriceService.GetLatestOfferAsync(2, leadProduct.Id)).Price;
            var leadPriceUSD = (await supplierProductPriceService.GetLatestOfferAsync(1, leadProduct.Id)).Price;
            // In the non-supplier-2 branches the base price is supplier 1's offer plus 0.75.
            var leadPrice = leadPriceUSD + 0.75m;

            // The named types multiply a lead price by NetWeight. Example with supplier 1: offer
            // 2.05 gives 2.80, and NetWeight 10 gives cost 28.00. With supplier 2, offer 15, adder
            // 4 and rate 0.14, the price is round(19 × 0.14, 4) = 2.66, so the cost is 26.60.
            switch (batteryType)
            {
                case "免维护汽车电池":
                      
                  // Supplier 2 switches to supplier 2's offer plus a type-specific adder,
                  // converted with rate and rounded to four places.
                  if(supplierId==2)
                    {
                        leadPrice = leadPriceCNY + 4;
                        leadPrice = Math.Round(leadPrice * rate, 4);
                    }
                    cost = leadPrice * product.NetWeight;
                    break;
                case "干荷汽车电池":
                    if (supplierId == 2)
                    {
                        leadPrice = leadPriceCNY + 3.5m;
                        leadPrice = Math.Round(leadPrice * rate, 4);
                    }
                    cost = leadPrice * product.NetWeight;
                    break;
                case "EFB汽车电池":
                    if (supplierId == 2)
                    {
                        leadPrice = leadPriceCNY + 5;
                        leadPrice = Math.Round(leadPrice * rate, 4);
                    }
                    cost = leadPrice * product.NetWeight;
                    break;
                case "Unformed":
                    // This type uses a smaller adder of 0.665 on supplier 1's offer.
                    leadPrice = leadPriceUSD + 0.665m;
                    if (supplierId == 2)
                    {
                        leadPrice = leadPriceCNY + 3.2m;
                        leadPrice = Math.Round(leadPrice * rate, 4);
                    }
                    cost = leadPrice * product.NetWeight;
                    break;
                default:
                    // Other types are costed through a configured product whose number is stored
                    // in a batteryconfig or externalnewenergyconfig field record. With no record
                    // the number is an empty string, GetProductByProductNoAsync returns null for
                    // it, and cost stays 0.
                    var configStr = productFieldRecordRepository.Table.Where(pfr => pfr.ProductId == product.Id && (pfr.Key.Equals("batteryconfig") || pfr.Key.Equals("externalnewenergyconfig")))?.FirstOrDefault()?.Value ?? "";
                    var config_product = await GetProductByProductNoAsync(configStr);
                    if (config_product != null)
                    {
                        // Supplier 1 passes supplier 1's lead offer into the offer lookup; any
                        // other supplier id passes supplier 2's.
                        leadPrice = supplierId == 1 ? leadPriceUSD : leadPriceCNY;
                        // A supplierId of 0 falls back to the first supplier linked to the config
                        // product, or stays 0 when that product has no supplier.
                        if (supplierId==0)
                        {
                            var configSuppliers = await supplierProductService.GetListByProductIdAsync(config_product.Id);
                            supplierId = configSuppliers.FirstOrDefault()?.SupplierId ?? 0;
                        }
                        var model = await supplierProductPriceService.GetLatestOfferByProductIdAsync(supplierId, config_product.Id, leadPrice);
                        cost = model?.Price ?? decimal.Zero;
                        if (model != null)
                        {
                            // The offer's quotation decides the currency. For any currency other
                            // than 1, rate is replaced by that currency's own rate before the
                            // price is multiplied and rounded to four places.
                            var currency = await supplierQuotationService.GetEntityByIdAsync(model.SupplierQuotationId);
                            if (currency.CurrencyId != 1)
                            {
                               var cu = await currencyService.GetCurrencyByIdAsync(currency.CurrencyId);
                                rate = cu.Rate;
                            }
                            cost = Math.Round(cost * rate, 4);
                        }
                    }
                    break;
            }

            // Only a positive cost is written back; otherwise the stored ProductCost is left
            // untouched and 0 is returned.
            if (cost > decimal.Zero)
            {
                var brand = await brandService.GetEntityByIdAsync(product.BrandId);
                // In-house brands take 3% off, so 28.00 becomes 27.16.
                if (brand != null && brand.InHouseBrand)
                    cost *= 0.97m;
                product.ProductCost = Math.Round(cost, 2);
                await UpdateAsync(product);
            }
            

            return cost>decimal.Zero? product.ProductCost:decimal.Zero;
        }

        /// <summary>
        /// 入库
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="inQuantity"></param>
        /// <returns></returns>
        public async Task<bool> InStockAsync(int productId, decimal inQuantity)
        {
            // Non-positive quantities are refused with false. The product must exist, because a
            // null result throws when Quantity is read.
            if (inQuantity <= 0)
                return false;

            var product = await GetEntityByIdAsync(productId);

            product.Quantity += inQuantity;

            await UpdateAsync(product);

            return true;
        }

        /// <summary>
        /// 出库
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="outQuantity"></param>
        /// <returns></returns>
        public async Task<bool> OutStockAsync(int productId, decimal outQuantity)
        {
            if (outQuantity <= 0)
                return false;

            var product = await GetEntityByIdAsync(productId);
            // Stock cannot go below zero: with Quantity 3, taking out 5 returns false and changes
            // nothing.
            if (product.Quantity < outQuantity)
                return false;

            product.Quantity -= outQuantity;

            await UpdateAsync(product);

            return true;
        }

        /// <summary>
        /// 锁定库存
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="lockQuantity"></param>
        /// <returns></returns>
        public async Task<bool> LockStockAsync(int productId, decimal lockQuantity)
        {
            // Moves stock from available to locked, so their sum stays the same. Example: Quantity
            // 10 and LockQuantity 0, after locking 4, become 6 and 4.
            var product = await GetEntityByIdAsync(productId);
            if (product.Quantity < lockQuantity)
                return false;

            product.Quantity-= lockQuantity;
            product.LockQuantity += lockQuantity;

            await UpdateAsync(product);

            return true;
        }

        /// <summary>
        /// 锁定出库
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="outLockQuantity"></param>
        /// <returns></returns>
        public async Task<bool> OutLockStockAsync(int productId, decimal outLockQuantity)
        {
            // Ships locked stock by reducing only LockQuantity, since Quantity was already reduced
            // when the stock was locked.
            var product = await GetEntityByIdAsync(productId);
            if (product.LockQuantity < outLockQuantity)
                return false;

            product.LockQuantity -= outLockQuantity;

            await UpdateAsync(product);

            return true;
        }

        public async Task<IList<SelectListItem>> GetPalletListAsync(bool insertNone = true)
        {
            // Pallets are the products of the category whose system name is "pallet". Without that
            // category the method returns null, not an empty list.
            var productCategory = await productCategoryService.GetProductCategoryBySystemNameAsync("pallet");
            if (productCategory == null)
            {
                return null;
            }

            // Neither deleted nor unpublished products are filtered out. SelectAwait localizes
            // each name asynchronously, one call per product, and each item's Value is the product
            // Gid in "N" format.
            var palletList = await productRepository.Table.Where(p => p.ProductCategoryId == productCategory.Id).OrderBy(p => p.DisplayOrder).SelectAwait(async product =>
            new SelectListItem { Text = await localizationService.GetLocalizedAsync(product, p => p.ProductName), Value = product.Gid.ToString("N") }).ToListAsync();

            if (insertNone)
            {
                // The optional first entry has Value "0" and a localized resource as its text.
                palletList.Insert(0, new SelectListItem { Text = await localizationService.GetResourceAsync("commmon.pallet.fields.none"), Value = "0" });
            }

            return palletList;
        }


        /// <summary>
        /// 查询单个产品是否更新数据
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public async Task<bool> GetUpdateFieldRecordAsync(int productId)
        {
            // Reads the row directly instead of going through GetEntityByIdAsync. A missing
            // product throws ArgumentNullException, and a deleted one returns false whatever its
            // UpdateFieldRecord flag says.
            var product = await productRepository.Table.FirstOrDefaultAsync(p => p.Id == productId);
            if (product == null)
            {
                ArgumentNullException.ThrowIfNull(product);
            }
            if (product.Deleted)
                return false;

            return product.UpdateFieldRecord;
        }

        /// <summary>
        /// 生成新产品编码
        /// </summary>
        /// <returns></returns>
        public virtual async Task<string> GenerateNewProductNoAsync(string firstLetter="")
        {
            // Serials are drawn from a sequence group chosen by the current UTC year and month.
            // Example: firstLetter "A" and serial 42 give "A", then the one-letter year code, the
            // one-letter month code and "00042".
            var year = DateTime.UtcNow.Year;
            var month = DateTime.UtcNow.Month;
            var productSequenceNumberKeyGroup = EllevikSequenceNumberDefaults.ProductSequenceNumberKeyGroup(year,month);
            var serielId= await sequenceNumberService.TakeANumberAsync(productSequenceNumberKeyGroup);
            // Serials shorter than five digits are zero-padded to five; longer serials are used as
            // they are.
            var serialStr = serielId.ToString().Length > 5 ? serielId.ToString() : serielId.ToString("00000");
            var productNo = firstLetter + CommonHelper.OneLetterYearCode(year) + CommonHelper.OneLetterMonthCode(month) + serialStr;
            return productNo;
        }

        /// <summary>
        /// A product's cached list holds its own BOM fields, then its attribute fields, then the
        /// fields of its whole subtree, because the recursive calls inside the factory add into
        /// that same list. A product missing from the database contributes nothing.
        /// </summary>
        private async Task RecursionProductBomFieldListAsync(List<ProductField> productFieldList, int productId, int languageId)
        {
            var product = await GetEntityByIdAsync(productId);
            if (product == null)
                return;

            var key = staticCacheManager.PrepareKeyForDefaultCache(EllevikProductDefaults.ProductFieldListByIdCacheKey, productId, languageId);
            // CacheTime is set only on this key; the other cache keys in this class keep their
            // default lifetime.
            key.CacheTime = 10080;

            var productFields = await staticCacheManager.GetAsync(key, async () =>
            {
                var fields = new List<ProductField>();
                var productBoms = await productBomService.CalculateSubProductBomListAsync(product.Id, false);
                var productAttributeRecords = (await productAttributeRecordService.GetListByProductIdAsync(product.Id)).ToList();

                foreach (var productBom in productBoms)
                {
                    // Each BOM line becomes a field named by its Key, with the child product's
                    // number as its value. Its type is "boole" when the category BOM line is
                    // AutoCreate and "text" otherwise; a missing child product throws here.
                    var field = new ProductField { Name = productBom.Key };
                    field.Value = (await GetEntityByIdAsync(productBom.ProductId)).ProductNo;
                    field.FieldType = (await productCategoryBomService.GetEntityByIdAsync(productBom.ProductCategoryBomId)).AutoCreate ? "boole" : "text";
                    fields.Add(field);
                }

                foreach (var productAttributeRecord in productAttributeRecords)
                {
                    var productCategoryAttribute = await productCategoryAttributeService.GetEntityByIdAsync(productAttributeRecord.ProductAttributeId);
                    // ImageSquares attributes become "image" fields and all other control types
                    // become "text".
                    var fieldType = productCategoryAttribute.AttributeControlType == AttributeControlType.ImageSquares ? "image" : "text";
                    var value = productAttributeRecord.Value;
                    // When a predefined value is chosen, its name localized into languageId
                    // replaces the raw record value.
                    if (productAttributeRecord.ProductCategoryAttributeValueId > 0)
                    {
                        var attributeValue = await productCategoryAttributeValueService.GetEntityByIdAsync(productAttributeRecord.ProductCategoryAttributeValueId);
                        value = await localizationService.GetLocalizedAsync(attributeValue, x => x.Name, languageId);
                    }
                    fields.Add(new ProductField { Name = productAttributeRecord.Key, Value = value, FieldType = fieldType });
                }

                foreach (var productBom in productBoms)
                {
                    await RecursionProductBomFieldListAsync(fields, productBom.ProductId, languageId);
                }

                return fields;
            });

            // Merges into the caller's list, skipping names already present, so fields from the
            // root and from earlier BOM lines take precedence over later ones.
            foreach (var item in productFields)
            {
                if (productFieldList.Find(pf => pf.Name == item.Name) == null)
                {
                    productFieldList.Add(item);
                }
            }
        }

        /// <summary>
        /// Adds the child's category attributes to the dictionary, then descends into its own BOM
        /// children. Existing keys are never overwritten, so a shallower product or an earlier
        /// sibling wins when two define the same attribute.
        /// </summary>
        private async Task RecursionProductBomParametersAsync(Dictionary<string, object> dic, ProductBom productBom)
        {
            var product = await GetEntityByIdAsync(productBom.ProductId);
            if (product == null)
                return;

            var productCategoryAttributes = await productCategoryAttributeService.GetListByProductCategoryIdAsync(product.ProductCategoryId);
            var productAttributeRecords = (await productAttributeRecordService.GetListByProductIdAsync(product.Id)).ToList();

            foreach (var productCategoryAttribute in productCategoryAttributes)
            {
                var key = EllevikProductDefaults.ProductCategoryAttributeControlModelName(productCategoryAttribute.Id);
                var value = productAttributeRecords.Find(pav => pav.ProductId == product.Id && pav.ProductAttributeId == productCategoryAttribute.Id)?.Value ?? "";
                if (!dic.ContainsKey(key))
                {
                    dic.Add(key, value);
                }
            }

            var subProductBoms = await productBomService.CalculateSubProductBomListAsync(product.Id, false);
            foreach (var subProductBom in subProductBoms)
            {
                await RecursionProductBomParametersAsync(dic, subProductBom);
            }
        }

        private async Task RecursionProductIdsAsync(List<int> productIds, ProductBom productBom)
        {
            // Find returns 0 when the id is absent, so a 0 result means the id has not been
            // collected yet. The id is added only once, but its subtree is walked again each time
            // it appears in the tree.
            if (productIds.Find(p => p == productBom.ProductId) == 0)
            {
                productIds.Add(productBom.ProductId);
            }

            var subProductBoms = await productBomService.CalculateSubProductBomListAsync(productBom.ProductId, false);
            foreach (var subProductBom in subProductBoms)
            {
                await RecursionProductIdsAsync(productIds, subProductBom);
            }
        }
        #endregion
    }
}
