/*
 * Fills front-site news models from News entities: a detail model for one article, and a paged
 * list model whose rows are flattened into dictionaries. Category names are localized per article,
 * using the article's own LanguageId. The list's meta fields come from the requested category, or
 * from fixed default text when that category is not found.
 */
using System.Linq.Expressions;
using Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Factories.Stores;
using Ellevik.Core;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Services.Localization;
using Ellevik.Services.NewsCenter;

namespace Ellevik.Api.Areas.Site.Factories;

public class NewsModelFactory : INewsModelFactory
{
    #region Fields

    private readonly INewsCategoryService _newsCategoryService;
    private readonly ILocalizationService _localizationService;

    #endregion Fields

    #region Ctor

    public NewsModelFactory(IStoreContext storeContext,
        INewsService newsService,
        INewsCategoryService newsCategoryService,
        ILanguageService languageService,
        ILocalizationService localizationService,
        IStoreModelFactory storeModelFactory)
    {
        _newsCategoryService = newsCategoryService;
        _localizationService = localizationService;
    }

    #endregion Ctor

    #region Methods

    public virtual async Task<NewsModel> PrepareNewsModelAsync(NewsModel model, News news)
    {
        // The category name is localized in the article's LanguageId rather than the visitor's
        // working language, so the label matches the article.
        var newsCategoryName = await _localizationService.GetLocalizedAsync(await _newsCategoryService.GetEntityByIdAsync(news.NewsCategoryId), x => x.NewsCategoryName, news.LanguageId);
        model.Title = news.Title;
        model.ShortContent = news.ShortContent;
        model.AllContent = news.AllContent;
        model.NewsCategoryName = newsCategoryName;
        model.Provider = news.Provider;
        model.ProviderUrl = news.ProviderUrl;
        model.AllowComments = news.AllowComments;
        // Falls back to the article title when MetaTitle is null or empty, then appends the
        // category name; for example, title "Launch" in category "Events" gives "Launch - Events".
        model.MetaTitle = (string.IsNullOrEmpty(news.MetaTitle) ? news.Title : news.MetaTitle) + " - " + newsCategoryName;
        model.MetaKeywords = news.MetaKeywords;
        model.MetaDescription = news.MetaDescription;
        model.OnTop = news.OnTop;
        // ToLocalTime converts the stored UTC values using the server's time zone.
        model.ModifiedTime = news.ModifiedUtc.ToLocalTime();
        model.CreatedTime = news.CreatedUtc.ToLocalTime();
        return model;
    }

    public virtual async Task<NewsPagedListModel> PrepareNewsPagedListModelAsync(NewsPagedListModel model, IPagedList<News> newsPagedList, int newsCategoryId = 0)
    {
        // Each article becomes a dictionary with camelCase keys, and gid uses format "N" (32 hex
        // digits, no hyphens). The category is fetched once per article, so a page of 20 articles
        // costs 20 category lookups and 20 localizations.
        model.DataSource = await newsPagedList.SelectAwait(async news =>
        {
            return new Dictionary<string, object>
            {
                {"gid", news.Gid.ToString("N")},
                {"title", news.Title},
                {"shortContent", news.ShortContent},
                {"newsCategoryName", await _localizationService.GetLocalizedAsync(await _newsCategoryService.GetEntityByIdAsync(news.NewsCategoryId), x => x.NewsCategoryName, news.LanguageId)},
                {"modifiedTime", news.ModifiedUtc.ToLocalTime()},
                {"createdTime", news.CreatedUtc.ToLocalTime()},
            };
        }).ToListAsync();

        model.LoadPagedList(newsPagedList);

        // When this lookup returns null, all three meta fields get the same fixed default text.
        // Otherwise each field is localized without an explicit language id, unlike the
        // per-article names above.
        var newsCategory = await _newsCategoryService.GetEntityByIdAsync(newsCategoryId);

        model.MetaTitle = newsCategory == null ? "新闻中心" : await _localizationService.GetLocalizedAsync(newsCategory, x => x.MetaTitle);
        model.MetaKeywords = newsCategory == null ? "新闻中心" : await _localizationService.GetLocalizedAsync(newsCategory, x => x.MetaKeywords);
        model.MetaDescription = newsCategory == null ? "新闻中心" : await _localizationService.GetLocalizedAsync(newsCategory, x => x.MetaDescription);

        return model;
    }

    #endregion Methods
}
