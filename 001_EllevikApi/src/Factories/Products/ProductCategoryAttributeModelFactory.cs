/*
 * Builds the view models an API returns for product category attributes and their selectable
 * values, in single-item and list forms. The single-item methods either keep the caller's model or
 * replace it with a mapped copy of the entity. They then attach per-language name entries through
 * the localized model factory. For an existing entity, they pass a callback that reads each
 * language's stored name. The list methods ignore the incoming model and project each entity into
 * an anonymous row carrying its localized name.
 */
using Ellevik.Api.Factories.Localization;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Configuration;
using Ellevik.Api.Models.Products;
using Ellevik.Core.Domain.Common;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Utility;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;
using System.Linq.Expressions;

namespace Ellevik.Api.Factories.Products
{
    /// <summary>
    /// ProductCategoryAttribute模型工厂
    /// </summary>
    public class ProductCategoryAttributeModelFactory : IProductCategoryAttributeModelFactory
    {

        /// <summary>
        /// Resolves the owning product category, either by its Gid string or by its numeric id.
        /// </summary>
        private readonly IProductCategoryService _productCategoryService;
        /// <summary>
        /// Reads stored translations of entity names, both per language and by default.
        /// </summary>
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Produces the Locales collection, calling the supplied callback for each language it
        /// prepares.
        /// </summary>
        private readonly ILocalizedModelFactory _localizedModelFactory;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="productCategoryService"></param>
        /// <param name="localizationService"></param>
        /// <param name="localizedModelFactory"></param>
        public ProductCategoryAttributeModelFactory(
            IProductCategoryService productCategoryService,
            ILocalizationService localizationService,
            ILocalizedModelFactory localizedModelFactory
            )
        {
            _productCategoryService = productCategoryService;
            _localizationService = localizationService;
            _localizedModelFactory = localizedModelFactory;
        }

        #region Methods
        /// <summary>
        /// 准备 ProductCategoryAttribute 实体模型
        /// </summary>
        /// <param name="model">模型实例</param>
        /// <param name="productCategoryAttribute">ProductCategoryAttribute 实体对象</param>
        /// <returns></returns>
        public virtual async Task<ProductCategoryAttributeModel> PrepareProductCategoryAttributeModelAsync(ProductCategoryAttributeModel model, ProductCategoryAttribute productCategoryAttribute)
        {
            //define localized model configuration action
            Func<AttributeLocalizedModel, int, Task> localizedModelConfiguration = null;

            // A null entity means a new attribute. The caller's model is kept and only gets the
            // category system name filled in from its ProductCategoryGid.
            if (productCategoryAttribute == null)
            {
                // The category is looked up by the Gid string on the model, so the caller must
                // have set ProductCategoryGid before this call.
                var productCategory = await _productCategoryService.GetProductCategoryByGidAsync(model.ProductCategoryGid.ToGuid());
                model.ProductCategorySystemName = productCategory.SystemName;
            }
            else
            {
                // Runs once per language the factory prepares. It copies that language's stored
                // name into the locale entry. In the create branch this stays null, so the factory
                // gets no callback.
                localizedModelConfiguration = async (locale, languageId) =>
                {

                    locale.Name = await _localizationService.GetLocalizedAsync(productCategoryAttribute, entity => entity.Name, languageId, false, false);
                };

                // Reassigns the parameter, so values on the model the caller passed are discarded
                // in the edit branch.
                model = productCategoryAttribute.ToModel<ProductCategoryAttributeModel>();
                // Format "N" gives 32 hex digits with no hyphens, for example
                // "0f8fad5bd9cb469fa16570867728950e".
                model.Gid = productCategoryAttribute.Gid.ToString("N");
                // The category Gid is derived from the entity's numeric ProductCategoryId only
                // when mapping left it empty.
                if (string.IsNullOrEmpty(model.ProductCategoryGid))
                {
                    var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryAttribute.ProductCategoryId);
                    model.ProductCategoryGid = productCategory.Gid.ToString("N");
                }
            }
            //set localized model configuration
            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);
            // Built in both branches, so the form has its control type options whether creating or
            // editing.
            model.AttributeControlTypeList = typeof(AttributeControlType).GetSelectList(true, "0");

            // Returns the caller's instance when creating and a new instance when editing, so
            // callers must use the returned value.
            return model;
        }

        /// <summary>
        /// 准备 ProductCategoryAttribute 实体列表模型
        /// </summary>
        /// <param name="model">模型实例</param>
        /// <param name="productCategoryAttributeList">ProductCategoryAttribute 实体列表</param>
        /// <returns></returns>
        public virtual async Task<ProductCategoryAttributeListModel> PrepareProductCategoryAttributeListModelAsync(ProductCategoryAttributeListModel model, IList<ProductCategoryAttribute> productCategoryAttributeList)
        {
            // The model argument is replaced outright; nothing from it reaches the result.
            model = new ProductCategoryAttributeListModel
            {
                Data = await productCategoryAttributeList.SelectAwait(async productAttribute=>
                {
                    // Despite its name, this holds the attribute's Gid as an "N"-formatted string,
                    // which becomes the row's Gid.
                    var productAttributeModel = productAttribute.Gid.ToString("N");
                    // No language id is passed here, unlike the per-language callbacks in the edit
                    // methods.
                    var name = await _localizationService.GetLocalizedAsync(productAttribute, x => x.Name);
                    var key = productAttribute.Key;
                    var isRequired = productAttribute.IsRequired;
                    var listDisplay = productAttribute.ListDisplay;
                    var attributeControlTypeId = productAttribute.AttributeControlTypeId;
                    // Rows carry both the numeric control type id and its description text.
                    var attributeControlType = productAttribute.AttributeControlType.GetDescription();
                    // The anonymous type is the only definition of a row's shape, so these
                    // property names set the fields each list row exposes.
                    return new
                    {
                        Gid = productAttributeModel,
                        Name = name,
                        Key = key,
                        IsRequired = isRequired,
                        ListDisplay = listDisplay,
                        AttributeControlTypeId = attributeControlTypeId,
                        AttributeControlType = attributeControlType
                    };
                }).ToListAsync()
            };

            return model;
        }

        /// <summary>
        /// 准备 ProductCategoryAttributeValue 实体模型
        /// </summary>
        /// <param name="model">模型实例</param>
        /// <param name="productCategoryAttributeValue">ProductCategoryAttributeValue 实体对象</param>
        /// <returns></returns>
        public virtual async Task<ProductCategoryAttributeValueModel> PrepareProductCategoryAttributeValueModelAsync(ProductCategoryAttributeValueModel model, ProductCategoryAttributeValue productCategoryAttributeValue)
        {
            //define localized model configuration action
            Func<AttributeLocalizedModel, int, Task> localizedModelConfiguration = null;

            // Unlike the attribute method, a new value gets no category lookup and no control type
            // list; the caller's model is returned with only Locales set.
            if (productCategoryAttributeValue != null)
            {
                //fill in model values from the entity
                localizedModelConfiguration = async (locale, languageId) =>
                {
                    locale.Name = await _localizationService.GetLocalizedAsync(productCategoryAttributeValue, entity => entity.Name, languageId, false, false);
                };

                // Mapped copy replaces the caller's model, as in the attribute method.
                model = productCategoryAttributeValue.ToModel<ProductCategoryAttributeValueModel>();
            }

            //set localized model configuration
            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);

            return model;
        }

        /// <summary>
        /// 准备 ProductCategoryAttributeValue 实体列表模型
        /// </summary>
        /// <param name="model">模型实例</param>
        /// <param name="productCategoryAttributeValueList">ProductCategoryAttributeValue 实体列表</param>
        /// <returns></returns>
        public virtual async Task<ProductCategoryAttributeValueListModel> PrepareProductCategoryAttributeValueListModelAsync(ProductCategoryAttributeValueListModel model, IList<ProductCategoryAttributeValue> productCategoryAttributeValueList)
        {
            // The model argument is discarded and a fresh list model is built.
            model = new ProductCategoryAttributeValueListModel
            {
                Data = await productCategoryAttributeValueList.SelectAwait(async productCategoryAttributeValue =>
                {
                    // Value rows are keyed by numeric Id, whereas attribute rows use the
                    // "N"-formatted Gid.
                    var id = productCategoryAttributeValue.Id;
                    var name = await _localizationService.GetLocalizedAsync(productCategoryAttributeValue, x => x.Name);
                    var isPreSelected = productCategoryAttributeValue.IsPreSelected;
                    return new
                    {
                        Id = id,
                        Name = name,
                        IsPreSelected = isPreSelected,
                    };
                }).ToListAsync()
            };

            return model;
        }

        #endregion
    }
}
