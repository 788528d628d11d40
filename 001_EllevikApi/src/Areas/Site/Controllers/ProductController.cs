/*
 * Serves the site's product pages: one product by GUID string, and a paged list sorted by
 * SortType.Recommend. The list is filtered by a category looked up by system name from the slug.
 * The detail lookup rejects unpublished products, while the list rejects only a category that
 * exists and is unpublished.
 */
using Ellevik.Api.Areas.Site.Factories;
using Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core.Domain.Common;
using Ellevik.Services.Products;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Areas.Site.Controllers;

[Route("api/[area]/product")]
public class ProductController : BaseSiteController
{
    #region Fields

    private readonly IProductService _productService;
    private readonly IProductCategoryService _productCategoryService;
    private readonly IProductModelFactory _productModelFactory;

    #endregion


    #region Ctor

    public ProductController(IProductService productService,
        IProductCategoryService productCategoryService,
        IProductModelFactory productModelFactory)
    {
        _productService = productService;
        _productCategoryService = productCategoryService;
        _productModelFactory = productModelFactory;
    }

    #endregion

    #region Methods

    [HttpGet("{gid}")]
    public async Task<IActionResult> Get(string gid)
    {
        var product = await _productService.GetProductByGuidAsync(gid.ToGuid());
        // The negated property pattern also matches null, so a missing product and an unpublished
        // one get the same NotFound response.
        if (product is not { Published: true })
            return Error(ResponseCode.NotFound, "该商品信息不存在或已删除");

        var model = await _productModelFactory.PrepareProductModelAsync(new ProductModel(), product);

        return Json(model);
    }

    [HttpGet("list/{slug}")]
    public async Task<IActionResult> GetList(string slug = "", string searchText = "", int page = 1, int pageSize = 0)
    {
        var productCategory = await _productCategoryService.GetProductCategoryBySystemNameAsync(slug);
        // This pattern fails for null, so a slug with no matching category still lists products.
        // In that case productCategory?.Id ?? 0 passes 0 as the category id, and what 0 selects is
        // decided by the product service.
        if (productCategory is { Published: false })
            return Error(ResponseCode.NotFound, "");

        var model = new ProductPagedListModel
        {
            Page = page,
            PageSize = pageSize
        };
        var productList = await _productService.GetPagedListAsync(productCategory?.Id ?? 0,
            searchText: searchText, pageIndex: model.PageIndex, pageSize: model.PageSize, sortType: SortType.Recommend);
        model =
            await _productModelFactory.PrepareProductPagedListModelAsync(model, productList, 0);
        return Json(model);
    }

    #endregion
}
