using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Products;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Factories;

/// <summary>
/// Product category models and lists. The tree is built from a paged category list. The header
/// dictionary maps each column key to its English name. The dictionary and select list can be
/// limited to finished products. An empty firstIncludeItem adds no leading entry by its default.
/// The cascader list can insert a non-select entry. The selected cascader path is returned as a
/// string array for a nullable category id.
/// </summary>
public interface IProductCategoryModelFactory
{
    /// <summary>
    /// 准备产品分类树状列表模型
    /// </summary>
    /// <param name="productCategoryPagedList"></param>
    /// <returns></returns>
    Task<IEnumerable<ProductCategoryTreeListModel>> PrepareProductCategoryTreeListModelAsync(
        IPagedList<ProductCategory> productCategoryPagedList);

    /// <summary>
    /// 准备产品分类头列表模型，是列.Key，英文则是列.Value
    /// </summary>
    /// <returns></returns>
    Task<Dictionary<string, string>> PrepareProductCategoryListHeadModelAsync();

    /// <summary>
    /// 准备产品分类模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="productCategory"></param>
    /// <returns></returns>
    Task<ProductCategoryModel> PrepareProductCategoryModelAsync(ProductCategoryModel model,
        ProductCategory productCategory);

    /// <summary>
    /// 准备产品分类详情模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="productCategory"></param>
    /// <returns></returns>
    Task<ProductCategoryDetailModel> PrepareProductCategoryDetailModelAsync(ProductCategoryDetailModel model,
        ProductCategory productCategory);

    /// <summary>
    /// 准备处理产品分类参数模型
    /// </summary>
    /// <param name="productCategoryId"></param>
    /// <returns></returns>
    Task<ProductCategoryParaModel> PrepareProductCategoryParaModelAsync(int? productCategoryId);

    /// <summary>
    /// 获取型号分类字典
    /// </summary>
    /// <param name="onlyFinishedProduct"></param>
    /// <param name="firstIncludeItem"></param>
    /// <returns></returns>
    Task<Dictionary<string, int>> GetProductCategoryDictionaryAsync(bool onlyFinishedProduct = false,
        string firstIncludeItem = "");

    /// <summary>
    /// 获取产品分类
    /// </summary>
    /// <param name="onlyFinishedProduct"></param>
    /// <returns></returns>
    Task<IList<SelectListItem>> PrepareProductCategoryListAsync(bool onlyFinishedProduct = false);

    /// <summary>
    /// 获取产品分类
    /// </summary>
    /// <param name="insertNonSelect"></param>
    /// <returns></returns>
    Task<IEnumerable<CascaderListModel>> PrepareProductCategoryCascaderListAsync(bool insertNonSelect = false);

    /// <summary>
    /// 准备产品分类选中级联列表
    /// </summary>
    /// <param name="selectedProductCategoryId"></param>
    /// <returns></returns>
    Task<string[]> PrepareSelectedProductCategoryCascader(int? selectedProductCategoryId);
}
