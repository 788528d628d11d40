/*
 * Turns product category entities into the view models used by tree lists, edit forms, detail
 * pages, parameter summaries, dropdowns and cascaders. The hierarchy comes from
 * ParentProductCategoryId, where 0 marks a top-level category. Two private recursive helpers nest
 * a flat list by matching each parent id, and the cascader selection follows the same links upward
 * from a chosen category. The detail page model is filled in a fixed order: scalar fields first,
 * then the parameter model, attribute rows and BOM rows, each loaded through the injected
 * services. The class keeps no state between calls; its only fields are the injected services.
 */
using AutoMapper;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Core.Utility;
using Ellevik.Services.Localization;
using Ellevik.Services.Products;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Ellevik.Api.Framework;
using Ellevik.Api.Factories.Localization;
namespace Ellevik.Api.Factories
{
    public  class ProductCategoryModelFactory: IProductCategoryModelFactory
    {
        #region Fields

        private readonly IStoreContext _storeContext;
        private readonly IProductCategoryService _productCategoryService;
        private readonly IProductCategoryBomService _productCategoryBomService;
        private readonly IProductCategoryAttributeService _productCategoryAttributeService;
        private readonly ILocalizationService _localizationService;
        private readonly ILocalizedModelFactory _localizedModelFactory;

        #endregion

        #region Ctor

        /// <summary>
        /// The constructor parameters categoryBomService and productAttributeService are stored in
        /// _productCategoryBomService and _productCategoryAttributeService.
        /// </summary>
        public ProductCategoryModelFactory(
            IStoreContext storeContext,
            IProductCategoryService productCategoryService,
            IProductCategoryBomService categoryBomService, 
            IProductCategoryAttributeService productAttributeService,
           ILocalizationService localizationService,
           ILocalizedModelFactory localizedModelFactory)
        {
            this._storeContext = storeContext;
            this._productCategoryService = productCategoryService;
            this._productCategoryBomService = categoryBomService;
            this._productCategoryAttributeService = productAttributeService;
            this._localizationService = localizationService;
            this._localizedModelFactory = localizedModelFactory;
        }

        #endregion

        /// <summary>
        /// 准备Tree列表用的Model
        /// </summary>
        /// <param name="productCategoryPagedList"></param>
        /// <returns></returns>
        public virtual async Task<IEnumerable<ProductCategoryTreeListModel>> PrepareProductCategoryTreeListModelAsync(IPagedList<ProductCategory> productCategoryPagedList)
        {
           // Recursion starts at parent id 0, so only categories that link back to a 0-parent
           // through entries inside this page appear in the tree. A category whose parent is
           // missing from the page is left out. If the page has no top-level category, the result
           // is null, not an empty sequence.
           return await this.RecursionProductCategoryTreeListModel(productCategoryPagedList.ToList(), 0);
        }

        /// <summary>
        /// 准备列表头部信息
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<string, string>> PrepareProductCategoryListHeadModelAsync()
        {
            // The dictionary is fixed. Each key except the literal "CategoryName" is a property
            // name of ProductCategoryTreeListModel, and each value is the column header shown for
            // that property.
            return await Task.Run(() =>
            {
                return new Dictionary<string, string>
                {
                    {"CategoryName","名称" },
                    {nameof(ProductCategoryTreeListModel.BrandEnableHtml),"品牌" },
                    {nameof(ProductCategoryTreeListModel.SupplierEnableHtml),"供应商" },
                    {nameof(ProductCategoryTreeListModel.PublishedHtml),"状态" },
                    {nameof(ProductCategoryTreeListModel.DisplayOrder),"显示序号" }
                };
            });
        }

        /// <summary>
        /// 准备Model信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="productCategory"></param>
        /// <returns></returns>
        public async Task<ProductCategoryModel> PrepareProductCategoryModelAsync(ProductCategoryModel model, ProductCategory productCategory)
        {
            // Stays null when no entity is given, and is passed as null to
            // PrepareLocalizedModelsAsync at the end.
            Func<ProductCategoryLocalizedModel, int, Task> localizedModelConfiguration = null;
            if (model == null)
            {
                model = new ProductCategoryModel();
            }
            // A new category starts with product name enabled, display order 20 and published set
            // to true.
            if (productCategory == null)
            {
                model.ProductNameEnable = true;
                model.DisplayOrder = 20;
                model.Published = true;
            }
            else
            {
                // The delegate runs later, when PrepareLocalizedModelsAsync supplies the locale
                // object and a language id. It copies every localizable text field of the entity
                // for that language into the locale.
                localizedModelConfiguration = async (locale, languageId) =>
                {
                    locale.Name = await _localizationService.GetLocalizedAsync(productCategory, entity => entity.Name, languageId, false, false);
                    locale.ProductNoLabel = await _localizationService.GetLocalizedAsync(productCategory, entity => entity.ProductNoLabel, languageId, false, false);
                    locale.WeightLabel = await _localizationService.GetLocalizedAsync(productCategory, entity => entity.WeightLabel, languageId, false, false);
                    locale.NetWeightLabel = await _localizationService.GetLocalizedAsync(productCategory, entity => entity.NetWeightLabel, languageId, false, false);  
                    locale.Sku = await _localizationService.GetLocalizedAsync(productCategory, entity => entity.Sku, languageId, false, false);
                    locale.WeightSku = await _localizationService.GetLocalizedAsync(productCategory, entity => entity.WeightSku, languageId, false, false);
                    locale.ProductSizeSku = await _localizationService.GetLocalizedAsync(productCategory, entity => entity.ProductSizeSku, languageId, false, false);
                    locale.Description = await _localizationService.GetLocalizedAsync(productCategory, entity => entity.Description, languageId, false, false);
                };

                // When an entity is given, the mapped model replaces the model passed in, so
                // values the caller set on that model are lost. Gid uses format "N", which gives
                // 32 hex digits with no hyphens. This matches the Value used by the cascader
                // helpers.
                model = productCategory.ToModel<ProductCategoryModel>();
                model.Gid = productCategory.Gid.ToString("N");
            }

            // The parent list includes the "[无]" option with value "0". A null parent id gives a
            // null selection. A parent id of 0 gives ["0"], which selects that option.
            model.ParentProductCategoryList = await PrepareProductCategoryCascaderListAsync(true);
            model.SelectParentProductCategory = await PrepareSelectedProductCategoryCascader(productCategory?.ParentProductCategoryId);
            model.ProductSizeTypeList = EnumUti.GetSelectList(typeof(ProductSizeType), true, "0");

            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);

            return model;

        }

        /// <summary>
        /// 准备详情用的Model
        /// </summary>
        /// <param name="productCategory"></param>
        /// <returns></returns>
        public async Task<ProductCategoryDetailModel> PrepareProductCategoryDetailModelAsync(ProductCategoryDetailModel model, ProductCategory productCategory)
        {
            // productCategory is read on the next lines without a null check, so callers must pass
            // an existing entity.
            if (model == null)
            {
                model = new ProductCategoryDetailModel();
            }
            model.Id = productCategory.Id;
            model.Name = productCategory.Name;
            model.StockClassificationStatusId = productCategory.StockClassificationStatusId;
            model.StockClassificationStatusText = productCategory.StockClassificationStatus.GetDescription();
            model.ProductCategoryBreadCrumb = await productCategory.GetFormattedBreadCrumbAsync(_productCategoryService, ">>", 0);
            model.Description = productCategory.Description;
            //加载商品基础参数列表
            model.AutoProductNoEnabledHtml = productCategory.AutoProductNoEnabled.BoolToHtml("启用", "关闭");
            model.ProductNameEnableHtml = productCategory.ProductNameEnable.BoolToHtml("启用", "关闭");
            model.BrandEnableHtml = productCategory.BrandEnable.BoolToHtml("启用", "关闭");
            model.SupplierEnableHtml = productCategory.SupplierEnable.BoolToHtml("启用", "关闭");
            model.PriceEnableHtml = productCategory.PriceEnable.BoolToHtml("启用", "关闭");
            model.ProductCostEnableHtml = productCategory.ProductCostEnable.BoolToHtml("启用", "关闭");
            model.WeightEnableHtml = productCategory.WeightEnable.BoolToHtml("启用", "关闭");
            model.NetWeightEnableHtml = productCategory.NetWeightEnable.BoolToHtml("启用", "关闭");
            model.AutoCalculateWeightEnableHtml = productCategory.AutoCalculateWeightEnable.BoolToHtml("启用", "关闭");
            model.StockEnableHtml = productCategory.StockEnable.BoolToHtml("启用", "关闭");
            model.SafeStockEnableHtml = productCategory.SafeStockEnable.BoolToHtml("启用", "关闭");
            model.WarningStockEnableHtml = productCategory.WarningStockEnable.BoolToHtml("启用", "关闭");
            model.MaxStockEnableHtml = productCategory.MaxStockEnable.BoolToHtml("启用", "关闭");
            model.ProductSizeTypeText = productCategory.ProductSizeType.GetDescription();
            //加载状态与辅助信息
            model.PublishedHtml = productCategory.Published.BoolToHtml("是", "否");
            model.DisplayOrder = productCategory.DisplayOrder;
            model.ParentProductCategoryId = productCategory.ParentProductCategoryId;
            //加载商品基础参数
            model.ProductCategoryParas = await PrepareProductCategoryParaModelAsync(productCategory.Id);
            // Attribute rows are added to the model's ProductDetailAttributeList, which must
            // already exist. BOM rows then replace ProductCategoryBomList.
            await PrepareProductAttributeDetailListAsync(model, productCategory);
            await PrepareProductCategoryBomListAsync(model, productCategory);

            return model;
        }

        /// <summary>
        /// 准备商品基础参数
        /// </summary>
        /// <param name="productCategoryId"></param>
        /// <returns></returns>
        public async Task<ProductCategoryParaModel> PrepareProductCategoryParaModelAsync(int? productCategoryId)
        {
            // A null id gives a null model instead of an empty one.
            if (!productCategoryId.HasValue)
            {
                return null;
            }
            else
            {
                var productCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId.Value);
                // Blank or whitespace labels fall back to default captions. The two enum values
                // are sent as their member names through ToString, not as numbers.
                ProductCategoryParaModel model = new ProductCategoryParaModel()
                {
                    Name = productCategory.Name,
                    SystemName = productCategory.SystemName,
                    StockClassificationStatus = productCategory.StockClassificationStatus.ToString(),
                    AutoProductNoEnabled = productCategory.AutoProductNoEnabled,
                    ProductNoLabel = String.IsNullOrWhiteSpace(productCategory.ProductNoLabel) ? "商品编号" : productCategory.ProductNoLabel,
                    ProductNameEnable = productCategory.ProductNameEnable,
                    BrandEnable = productCategory.BrandEnable,
                    SupplierEnable = productCategory.SupplierEnable,
                    PriceEnable = productCategory.PriceEnable,
                    ProductCostEnable = productCategory.ProductCostEnable,
                    WeightEnable = productCategory.WeightEnable,
                    NetWeightEnable = productCategory.NetWeightEnable,
                    WeightLabel = String.IsNullOrWhiteSpace(productCategory.WeightLabel) ? "重量" : productCategory.WeightLabel,
                    NetWeightLabel = String.IsNullOrWhiteSpace(productCategory.NetWeightLabel) ? "净重" : productCategory.NetWeightLabel,
                    AutoCalculateWeightEnable = productCategory.AutoCalculateWeightEnable,
                    StockEnable = productCategory.StockEnable,
                    SafeStockEnable = productCategory.SafeStockEnable,
                    WarningStockEnable = productCategory.WarningStockEnable,
                    MaxStockEnable = productCategory.MaxStockEnable,
                    ProductSizeType = productCategory.ProductSizeType.ToString(),
                    Sku = productCategory.Sku,
                    WeightSku = productCategory.WeightSku,
                    ProductSizeSku = productCategory.ProductSizeSku
                };
                return model;
            }
        }

        /// <summary>
        /// 获取所有商品类型下拉框用的Model
        /// </summary>
        /// <param name="firstIncludeItem">要第一个插入的比如显示全部、显示[无]、请选择之类的</param>
        /// <returns></returns>
        public async Task<Dictionary<string, int>> GetProductCategoryDictionaryAsync(bool onlyFinishedProduct = false, string firstIncludeItem = "")
        {
            // Maps category name to id for dropdowns. The optional first entry maps to 0.
            var dic = new Dictionary<string, int>();
            var allProductCategoryList = (await _productCategoryService.GetListAsync(false)).ToList();
            if (onlyFinishedProduct)
            {
                // With onlyFinishedProduct set, only categories whose StockClassificationStatusId
                // is 1 are kept.
                allProductCategoryList = allProductCategoryList.FindAll(c => c.StockClassificationStatusId == 1);
            }
            if (!string.IsNullOrEmpty(firstIncludeItem))
            {
                dic.Add(firstIncludeItem, 0);
            }
            foreach (var p in allProductCategoryList)
            {
                // TryAdd keeps the first entry for a key. A later category with the same name, or
                // one whose name equals firstIncludeItem, is not added.
                dic.TryAdd(p.Name, p.Id);
            }
            return dic;
        }


        /// <summary>
        /// 准备商品类型的SelectListItem对象用于下拉框显示
        /// </summary>
        /// <param name="onlyFinishedProduct">仅加载自制的商品</param>
        /// <returns></returns>
        public virtual async Task<IList<SelectListItem>> PrepareProductCategoryListAsync(bool onlyFinishedProduct = false)
        {
            var productCategoryList = new List<SelectListItem>();
            IList<ProductCategory> productCategories;
            // The filtered case uses a different service query, GetListForOrderAsync, not a filter
            // on the full list.
            if (onlyFinishedProduct)
            {
                productCategories = await _productCategoryService.GetListForOrderAsync();
            }
            else
            {
                productCategories = await _productCategoryService.GetListAsync(true);
            }

            foreach (var productCategory in productCategories)
            {
                // The item value is SystemName, not Id, so a posted selection must be matched by
                // SystemName. The text is the localized name.
                productCategoryList.Add(new SelectListItem
                {
                    Text = await _localizationService.GetLocalizedAsync(productCategory, entity => entity.Name, null, true, true),
                    Value = productCategory.SystemName
                });
            }

            return productCategoryList;
        }

        /// <summary>
        /// 准备商品类型的级联下拉框数据源
        /// </summary>
        /// <param name="insertNonSelect"></param>
        /// <returns></returns>
        public virtual async Task<IEnumerable<CascaderListModel>> PrepareProductCategoryCascaderListAsync(bool insertNonSelect = false)
        {
            var _currentStore = await _storeContext.GetCurrentStoreAsync();
            // The whole category list is loaded once and nested in memory, starting from parent id
            // 0.
            var _allProductCategories = await (await _productCategoryService.GetListAsync(false)).ToListAsync();
            var rootProductCategories = await RecursionProductCategoryCascaderListModel(_allProductCategories, 0);
            if (insertNonSelect)
            {
                // The recursive helper returns null when no top-level category exists, so a list
                // is created before the "[无]" option is inserted. Without insertNonSelect the null
                // is returned unchanged.
                if (rootProductCategories == null)
                {
                    rootProductCategories = new List<CascaderListModel>();
                }
                rootProductCategories.Insert(0, new CascaderListModel { Label = "[无]", Value = "0" });
            }
            return rootProductCategories;
        }

        /// <summary>
        /// 准备在级联下拉框中初始化时的选中值
        /// </summary>
        /// <param name="selectedProductCategoryId"></param>
        /// <returns></returns>
        public virtual async Task<string[]> PrepareSelectedProductCategoryCascader(int? selectedProductCategoryId)
        {

            // The result is the path of Gid strings from the top-level category down to the
            // selected one. This is the form a cascader uses to show its initial selection.
            if (!selectedProductCategoryId.HasValue)
            {
                return null;
            }
            if (selectedProductCategoryId == 0)
            {
                // Id 0 stands for "no parent" and matches the "[无]" option, whose value is "0".
                return new string[] { "0" };
            }

            var _currentStore = await _storeContext.GetCurrentStoreAsync();
            var selectedGuidList = new List<string>();


            var productCategory = await _productCategoryService.GetEntityByIdAsync(selectedProductCategoryId.Value);
            // An unknown id gives null, the same as a null id.
            if (productCategory == null)
            {
                return null;
            }
            else
            {
                selectedGuidList.Add(productCategory.Gid.ToString("N"));
            }
            // Parents are looked up in a list loaded once, not one service call per level.
            var _allProductCategories = await (await _productCategoryService.GetListAsync(false)).ToListAsync();
            // Walks up the parent links and inserts each ancestor at index 0, so the array ends up
            // ordered root first. Example: selected C (id 7, parent 3), B (id 3, parent 1), A (id
            // 1, parent 0) gives [A.Gid, B.Gid, C.Gid]. The walk stops when a parent id is 0 or
            // the parent is not found. In the second case the path starts at the highest ancestor
            // that was found.
            while (true)
            {
                if (productCategory.ParentProductCategoryId == 0)
                {
                    //上级商品类型ID为0，直接退出循环
                    break;
                }
                else
                {
                    //获取上级商品类型
                    productCategory = _allProductCategories.Find(pc => pc.Id == productCategory.ParentProductCategoryId);
                    if (productCategory == null)
                    {
                        break;
                    }
                    else
                    {
                        selectedGuidList.Insert(0, productCategory.Gid.ToString("N"));
                    }
                }
            }
            return selectedGuidList.ToArray();
        }


        #region Utilites
        /// <summary>
        /// 通过递归转换成为Tree格式的数据源
        /// </summary>
        /// <param name="productCategories"></param>
        /// <param name="parentProductCategoryId"></param>
        /// <returns></returns>
        private async Task<IEnumerable<ProductCategoryTreeListModel>> RecursionProductCategoryTreeListModel(List<ProductCategory> productCategories, int parentProductCategoryId)
        {
            // Each call scans the whole list for direct children of parentProductCategoryId and
            // calls itself for each child. A leaf's Children is therefore null, not an empty list.
            // SelectAwait awaits each element in turn, so name lookups run one after another.
            var parentProductCategories = productCategories.FindAll(pc => pc.ParentProductCategoryId == parentProductCategoryId);
            if (parentProductCategories.Count == 0)
            {
                return null;
            }
            else
            {
                return await parentProductCategories.SelectAwait(async pc => new ProductCategoryTreeListModel
                {
                    Gid = pc.Gid.ToString("N"),
                    Name = await _localizationService.GetLocalizedAsync(pc, x => x.Name, null, true, true),
                    BrandEnable = pc.BrandEnable,
                    SupplierEnable = pc.SupplierEnable,
                    Published = pc.Published,
                    DisplayOrder = pc.DisplayOrder,
                    Children = await RecursionProductCategoryTreeListModel(productCategories, pc.Id)
                }).ToListAsync();
            }
        }

        /// <summary>
        /// Has the same shape as the tree helper. Label is the raw name and Value is the
        /// "N"-formatted Gid, so values match what PrepareSelectedProductCategoryCascader returns.
        /// It returns null when no child exists, including for an empty list at the root.
        /// </summary>
        private async Task<IList<CascaderListModel>> RecursionProductCategoryCascaderListModel(List<ProductCategory> productCategories, int parentProductCategoryId)
        {
            var parentProductCategories = productCategories.FindAll(pc => pc.ParentProductCategoryId == parentProductCategoryId);
            if (parentProductCategories.Count == 0)
            {
                return null;
            }
            else
            {
                return await parentProductCategories.SelectAwait(async pc => new CascaderListModel
                {
                    Label = pc.Name,
                    Value = pc.Gid.ToString("N"),
                    Children = await RecursionProductCategoryCascaderListModel(productCategories, pc.Id),
                }).ToListAsync();
            }
        }

        /// <summary>
        /// 预制商品分类属性值字段的列表
        /// </summary>
        /// <param name="model"></param>
        /// <param name="productCategory"></param>
        /// <returns></returns>
        private async Task PrepareProductAttributeDetailListAsync(ProductCategoryDetailModel model, ProductCategory productCategory)
        {
            // Produces one row per attribute of this category, in the order the service returns
            // them.
            var productAttributes = await _productCategoryAttributeService.GetListByProductCategoryIdAsync(productCategory.Id);
            foreach (var productAttribute in productAttributes)
            {
                model.ProductDetailAttributeList.Add(new ProductDetailAttributeListModel()
                {
                    Id = productAttribute.Id,
                    AttributeControlTypeName = productAttribute.AttributeControlType.GetDescription(),
                    Name = productAttribute.Name,
                    IsRequiredHtml = productAttribute.IsRequired.BoolToHtml("", ""),
                    SwitchdName = productAttribute.SwitchProductAttributeId == 0 ? "-" : (await _productCategoryAttributeService.GetEntityByIdAsync(productAttribute.SwitchProductAttributeId))?.Name,
                    IsStockFiledHtml = productAttribute.IsStockFiled.BoolToHtml("", ""),
                    DisplayTableListHtml = productAttribute.ListDisplay.BoolToHtml("", ""),
                    DisplayOrder = productAttribute.DisplayOrder,
                });
            }
        }


        /// <summary>
        /// 组建商品类型的BOM列表
        /// </summary>
        /// <param name="model"></param>
        /// <param name="productCategory"></param>
        /// <returns></returns>
        private async Task PrepareProductCategoryBomListAsync(ProductCategoryDetailModel model, ProductCategory productCategory)
        {
            // Each BOM row fetches its own ProductCategoryId entity twice, once for the status
            // description and once for Published. This means two service calls per row.
            var productCategoryBoms = await _productCategoryBomService.GetListAsync(productCategory.Id);

            // Each row is an eight-value tuple boxed to object. Tuple element names exist only at
            // compile time, so consumers see the values as Item1 to Item8: id, name, status text,
            // the three flag cells, published cell and display order.
            model.ProductCategoryBomList = await productCategoryBoms.ToList().SelectAwait(async cb => (object)(
                cb.Id,
                cb.Name,
                (await _productCategoryService.GetEntityByIdAsync(cb.ProductCategoryId)).StockClassificationStatus.GetDescription(),
                cb.BasicConfig.BoolToHtml("", ""),
                cb.MustSelect.BoolToHtml("", ""),
                cb.FiexdQuantityEnable.BoolToHtml("", ""),
                (await _productCategoryService.GetEntityByIdAsync(cb.ProductCategoryId)).Published.BoolToHtml("", ""),
                cb.DisplayOrder)).ToListAsync();
        }
        #endregion

    }
}
