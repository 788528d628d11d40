/*
 * Builds the news edit model, the news list page setup model and the paged news list model. It
 * relies on INewsCategoryModelFactory for the category cascader options and the preselected
 * category path, and on the store model factory for language options, so the edit form and the
 * list filter offer the same category tree. PrepareNewsPagedListModelAsync flattens each item of
 * an already paged list into a row that includes its category and language names, then passes the
 * list to LoadPagedList.
 */
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.NewsCenter;
using Ellevik.Core;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Services.Localization;
using Ellevik.Services.NewsCenter;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ellevik.Api.Factories.Stores;

namespace Ellevik.Api.Factories.NewsCenter;

public class NewsModelFactory : INewsModelFactory
{
    #region Fields
    private readonly INewsCategoryService _newsCategoryService;
    private readonly ILanguageService _languageService;
    private readonly IStoreModelFactory _storeModelFactory;
    private readonly INewsCategoryModelFactory _newsCategoryModelFactory;
    #endregion

    #region Ctor

    public NewsModelFactory(IStoreContext storeContext,
        INewsService newsService, INewsCategoryService newsCategoryService,
        ILanguageService languageService,
        IStoreModelFactory storeModelFactory,
        INewsCategoryModelFactory newsCategoryModelFactory)
    {
        _newsCategoryService = newsCategoryService;
        _languageService = languageService;
        _storeModelFactory = storeModelFactory;
        _newsCategoryModelFactory = newsCategoryModelFactory;
    }
    #endregion

    #region Methods

    /// <summary>
    /// 准备NewsModel
    /// </summary>
    /// <param name="model">传入的模型</param>
    /// <param name="news">详情实体</param>
    /// <returns></returns>
    public virtual async Task<NewsModel> PrepareNewsModelAsync(NewsModel model, News news)
    {
        if (news == null)
        {
            // A new news item takes the language returned by GetLanguageByCodeAsync called with no
            // code, and starts published.
            var defaultLanguage = await _languageService.GetLanguageByCodeAsync();

            model.Lang = defaultLanguage.UniqueCode;
            model.Published = true;
        }
        else
        {
            // In the edit case the incoming model is replaced by the mapped entity. Lang is read
            // from the UniqueCode of the news item's language.
            model = news.ToModel<NewsModel>();
            model.Lang = await _languageService.GetLanguageByIdAsync(news.LanguageId).GetAsync(m => m.UniqueCode);
        }


        model.LanguageList = await _storeModelFactory.PrepareLanguageListAsync();
        // No argument is passed, so insertNonSelect is false and no root "0" option is offered.
        model.NewsCategoryList = await _newsCategoryModelFactory.PrepareNewsCategoryCascaderListAsync();
        //新闻类别之前已选择了的值
        model.SelectNewsCategory = await _newsCategoryModelFactory.PrepareSelectedNewsCategoryCascader(news?.NewsCategoryId);

        return model;
    }



    /// <summary>
    /// NewsListPreModel数据准备
    /// </summary>
    /// <param name="preModel"></param>
    /// <returns></returns>
    public virtual async Task<NewsListPreModel> PrepareNewsListPreModelAsync(NewsListPreModel preModel)
    {
        // HeaderData is set to an empty list here, unlike the category pre-model, which fills in
        // column definitions.
        var tableOptions = new List<TableOptionsModel>();

        preModel.HeaderData = tableOptions;

        preModel.LanguageList = await _storeModelFactory.PrepareLanguageListAsync();

        preModel.NewsCategoryList = await _newsCategoryModelFactory.PrepareNewsCategoryCascaderListAsync();

        return preModel;
    }

    /// <summary>
    /// 准备新闻列表模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="newsPagedList"></param>
    /// <returns></returns>
    public virtual async Task<NewsPagedListModel> PrepareNewsPagedListModelAsync(
        NewsPagedListModel model, IPagedList<News> newsPagedList)
    {

        // Rows are built one by one with SelectAwait. Each news item costs one category lookup and
        // one language lookup, so a page of 20 items makes 40 lookups.
        model.DataSource = await newsPagedList.ToAsyncEnumerable().SelectAwait(async news =>
        {
            var gid = news.Gid.ToString("N");
            var title = news.Title;
            var category = await this._newsCategoryService.GetEntityByIdAsync(news.NewsCategoryId);
            var categoryName = category.NewsCategoryName;
            var language = await _languageService.GetLanguageByIdAsync(news.LanguageId);
            var languageName = language.LanguageName;
            var onTop = news.OnTop;
            var published = news.Published;
            // ModifiedUtc is converted to the server's local time and formatted with the default
            // DateTime string format.
            var modifiedOnUtc = news.ModifiedUtc.ToLocalTime().ToString();
            return new { gid, title, categoryName, languageName, onTop, published, modifiedOnUtc };
        }).ToListAsync();

        // Paging data is taken from the same paged list that supplied the rows.
        model.LoadPagedList(newsPagedList);



        return model;
    }

    #endregion
}
