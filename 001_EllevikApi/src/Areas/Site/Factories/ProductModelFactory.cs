/*
 * Fills front-site product models: a detail model for one product, and a paged list model whose
 * rows are dictionaries. All localized text uses the site working language, which is fetched once
 * per call. Each list row carries the stored price together with the default currency's code.
 * Detail pictures come through ICommonFactory's picture mapping path, while each list row uses
 * only the product's main PictureId.
 */
using Ellevik.Api.Areas.Site.Models;
using Ellevik.Core;
using Ellevik.Core.Domain.Products;
using Ellevik.Services.Common;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;
using Ellevik.Services.Products;

namespace Ellevik.Api.Areas.Site.Factories;

public class ProductModelFactory : IProductModelFactory
{
    #region Fields
    
    private readonly IWorkContext _workContext;
    private readonly ICurrencyService _currencyService;
    private readonly ILocalizationService _localizationService;
    private readonly IPictureService _pictureService;
    private readonly IProductCategoryService _productCategoryService;
    private readonly ICommonFactory _commonFactory;
    
    #endregion  Fields
    
    #region Ctor

    public ProductModelFactory(IWorkContext workContext, 
        ICurrencyService currencyService,
        ILocalizationService localizationService, 
        IPictureService pictureService, 
        IProductCategoryService productCategoryService,
        ICommonFactory commonFactory)
    {
        _workContext = workContext;
        _currencyService = currencyService;
        _localizationService = localizationService;
        _pictureService = pictureService;
        _productCategoryService = productCategoryService;
        _commonFactory = commonFactory;
    }
    
    #endregion Ctor

    #region Methods
    
    /// <summary>
    /// 商品模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="product"></param>
    /// <returns></returns>
    public virtual async Task<ProductModel> PrepareProductModelAsync(ProductModel model, Product product)
    {
        // Fetched once and reused for every localized field below.
        var currentLanguage = await _workContext.GetSiteWorkingLanguageAsync();

        model.ProductNo = product.ProductNo;
        model.ProductName = await _localizationService.GetLocalizedAsync(product, x => x.ProductName, currentLanguage.Id);
        // The category is looked up by ProductCategoryId and its Name is localized in the same
        // language as the product fields.
        model.ProductCategoryName = await _localizationService.GetLocalizedAsync(await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId), x => x.Name, currentLanguage.Id);
        model.ShortContent = await _localizationService.GetLocalizedAsync(product, x => x.ShortContent, currentLanguage.Id);
        model.Description = await _localizationService.GetLocalizedAsync(product, x => x.Description, currentLanguage.Id);
        model.LikeCount = product.LikeCount;
        model.FavoriteCount = product.FavoriteCount;
        model.IsPinned = product.IsPinned;
        // MetaTitle reuses the localized product name, and meta keywords and description are set
        // to empty strings.
        model.MetaTitle = await _localizationService.GetLocalizedAsync(product, x => x.ProductName, currentLanguage.Id);
        model.MetaKeywords = "";
        model.MetaDescription = "";
        model.CreatedTime = product.CreatedUtc.ToLocalTime();
        // Each picture mapping of the product yields a 1200-size and a 200-size URL through
        // ICommonFactory.
        model.Pictures = await _commonFactory.PreparePictureItemModelAsync(product);

        return model;
    }
    
    /// <summary>
    /// 商品列表模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="productPagedList"></param>
    /// <param name="productCategoryId"></param>
    /// <returns></returns>
    public virtual async Task<ProductPagedListModel> PrepareProductPagedListModelAsync(ProductPagedListModel model, IPagedList<Product> productPagedList, int productCategoryId = 0)
    {
        var currentLanguage = await _workContext.GetSiteWorkingLanguageAsync();
        // The default currency is read once per page, so every row reports the same currencyCode
        // next to its unconverted Price.
        var defaultCurrency = await _currencyService.GetDefaultCurrencyAsync();
        // Rows keep the order of productPagedList. Each row costs one category lookup, three
        // localizations, one picture lookup and one URL call.
        model.DataSource = await productPagedList.SelectAwait(async product =>
        {
            var productCategory = await _productCategoryService.GetEntityByIdAsync(product.ProductCategoryId);
            // pictureUrl takes Item1 of the tuple returned for the product's PictureId picture at
            // size 500.
            return new Dictionary<string, object>
            {
                {"gid", product.Gid.ToString("N")},
                {"productNo", product.ProductNo},
                {"productName", await _localizationService.GetLocalizedAsync(product, x => x.ProductName, currentLanguage.Id)},
                {"shortContent", await _localizationService.GetLocalizedAsync(product, x => x.ShortContent, currentLanguage.Id)},
                {"productCategoryName", await _localizationService.GetLocalizedAsync(productCategory, x => x.Name, currentLanguage.Id)},
                {"pictureUrl", (await _pictureService.GetPictureUrlAsync(await _pictureService.GetPictureByIdAsync(product.PictureId), 500, true)).Item1},
                {"price", product.Price},
                {"currencyCode", defaultCurrency.CurrencyCode},
                {"likeCount", product.LikeCount},
                {"favoriteCount", product.FavoriteCount},
                {"isPinned", product.IsPinned},
                {"modifiedTime", product.ModifiedUtc.ToLocalTime()},
                {"createdTime", product.CreatedUtc.ToLocalTime()},
            };
        }).ToListAsync();

        model.LoadPagedList(productPagedList);

        // newsCategory holds the product category for productCategoryId. When it is null, all
        // three meta fields get a fixed default text; otherwise all three get the category's
        // localized Name.
        var newsCategory = await _productCategoryService.GetEntityByIdAsync(productCategoryId);

        model.MetaTitle = newsCategory == null ? "商品信息" : await _localizationService.GetLocalizedAsync(newsCategory, x => x.Name, currentLanguage.Id);
        model.MetaKeywords = newsCategory == null ? "商品信息" : await _localizationService.GetLocalizedAsync(newsCategory, x => x.Name, currentLanguage.Id);
        model.MetaDescription = newsCategory == null ? "商品信息" : await _localizationService.GetLocalizedAsync(newsCategory, x => x.Name, currentLanguage.Id);

        return model;
    }
    
    #endregion Methods
}
