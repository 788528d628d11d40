using Ellevik.Api.Areas.Site.Models;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;

namespace Ellevik.Api.Areas.Site.Factories;

/// <summary>
/// Fills caller-created product models. productCategoryId defaults to 0, and the site product list
/// always passes 0.
/// </summary>
public interface IProductModelFactory
{
    /// <summary>
    /// 准备产品模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="product"></param>
    /// <returns></returns>
    Task<ProductModel> PrepareProductModelAsync(ProductModel model, Product product);

    /// <summary>
    /// 准备产品分页模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="productPagedList"></param>
    /// <param name="productCategoryId"></param>
    /// <returns></returns>
    Task<ProductPagedListModel> PrepareProductPagedListModelAsync(ProductPagedListModel model,
        IPagedList<Product> productPagedList, int productCategoryId = 0);
}
