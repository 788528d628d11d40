/*
 * Builds view models for BOM entries, each of which ties a product category to a parent product
 * category. The edit model maps the entry and resolves both category ids into the forms the model
 * carries: a system name for the category and an "N"-formatted Gid for the parent. It then adds
 * per-language names and a category dropdown list. The list model turns each entry into an
 * anonymous row. Building each row loads that entry's category to read its stock classification
 * status, so building N rows makes N category lookups.
 */
using Ellevik.Api.Factories.Localization;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Configuration;
using Ellevik.Api.Models.Products;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Linq.Expressions;

namespace Ellevik.Api.Factories.Products
{
    /// <summary>
    /// ProductCategoryBom模型工厂
    /// </summary>
    public class ProductCategoryBomModelFactory : IProductCategoryBomModelFactory
    {
        /// <summary>
        /// Loads categories by numeric id to translate the entry's stored ids into a system name
        /// and a Gid.
        /// </summary>
        private readonly IProductCategoryService _productCategoryService;
        private readonly ILocalizationService _localizationService;
        private readonly ILocalizedModelFactory _localizedModelFactory;
        /// <summary>
        /// Supplies the category selection list shown on the edit form.
        /// </summary>
        private readonly IProductCategoryModelFactory _productCategoryModelFactory;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="productCategoryService"></param>
        /// <param name="localizationService"></param>
        /// <param name="localizedModelFactory"></param>
        /// <param name="productCategoryModelFactory"></param>
        public ProductCategoryBomModelFactory(IProductCategoryService productCategoryService,
            ILocalizationService localizationService,
            ILocalizedModelFactory localizedModelFactory,
            IProductCategoryModelFactory productCategoryModelFactory)
        {
            _productCategoryService = productCategoryService;
            _localizationService = localizationService;
            _localizedModelFactory = localizedModelFactory;
            _productCategoryModelFactory = productCategoryModelFactory;
        }

        #region Methods

        /// <summary>
        /// 准备 ProductCategoryBom 实体模型
        /// </summary>
        /// <param name="parentProductCategory">上级 ProductCategory 的 Gid</param>
        /// <param name="model">模型实例</param>
        /// <param name="productCategoryBom">ProductCategoryBom 实体对象</param>
        /// <returns></returns>
        public virtual async Task<ProductCategoryBomModel> PrepareProductCategoryBomModelAsync(string parentProductCategory, ProductCategoryBomModel model, ProductCategoryBom productCategoryBom)
        {
            //define localized model configuration action  
            Func<AttributeLocalizedModel, int, Task> localizedModelConfiguration = null;

            // A new entry keeps the caller's model and only takes the parent category Gid passed
            // in by the caller.
            if (productCategoryBom == null)
            {
                model.ParentProductCategoryGid = parentProductCategory;
            }
            else
            {
                //fill in model values from the entity
                localizedModelConfiguration = async (locale, languageId) =>
                {
                    // Called by the localized model factory for each language; it fills that
                    // language's stored entry name.
                    locale.Name = await _localizationService.GetLocalizedAsync(productCategoryBom, entity => entity.Name, languageId, false, false);
                };

                // Replaces the caller's model with a mapped copy of the entity.
                model = productCategoryBom.ToModel<ProductCategoryBomModel>();
                // Loads the child category by id and keeps only its SystemName.
                model.ProductCategorySystemName = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId).GetAsync(m => m.SystemName);
                // The parent is stored as an "N" Gid string, matching the form the create branch
                // receives in parentProductCategory.
                model.ParentProductCategoryGid = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ParentProductCategoryId).GetAsync(m => m.Gid.ToString("N"));
            }

            //set localized model configuration
            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);
            // Fetched in both branches, so the edit and create forms both get the category
            // dropdown.
            model.ProductCategoryList = await _productCategoryModelFactory.PrepareProductCategoryListAsync(false);

            return model;
        }

        /// <summary>
        /// 准备 ProductCategoryBom 实体列表模型
        /// </summary>
        /// <param name="model">模型实例</param>
        /// <param name="productCategoryBomList">ProductCategoryBom 实体列表</param>
        /// <returns></returns>
        public virtual async Task<ProductCategoryBomListModel> PrepareProductCategoryBomListModelAsync(ProductCategoryBomListModel model, IList<ProductCategoryBom> productCategoryBomList)
        {
            // The incoming model is ignored and a new list model is built from the entities alone.
            model = new ProductCategoryBomListModel
            {
                Data = await productCategoryBomList.SelectAwait(async productCategoryBom =>
                {
                    var id = productCategoryBom.Id;
                    var name = await _localizationService.GetLocalizedAsync(productCategoryBom, x => x.Name);
                    // One service call per row; a list of 20 entries triggers 20 category loads.
                    var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryBom.ProductCategoryId);
                    // Stock classification status comes from the linked category, not from the BOM
                    // entry itself.
                    var stockClassificationStatus = productCategory.StockClassificationStatus;
                    var basicConfig = productCategoryBom.BasicConfig;
                    var mustSelect = productCategoryBom.MustSelect;
                    var fiexdQuantityEnable = productCategoryBom.FiexdQuantityEnable;
                    var autoCreate = productCategoryBom.AutoCreate;
                    // These property names define each list row's fields; FiexdQuantityEnable is
                    // exposed under that spelling.
                    return new
                    {
                        Id = id,
                        Name = name,
                        StockClassificationStatus = stockClassificationStatus,
                        BasicConfig = basicConfig,
                        MustSelect = mustSelect,
                        FiexdQuantityEnable = fiexdQuantityEnable,
                        AutoCreate = autoCreate
                    };
                }).ToListAsync()
            };

            return model;
        }
        #endregion
    }
}
