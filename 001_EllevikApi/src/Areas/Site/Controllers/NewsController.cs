/*
 * Serves site news: a single article by its GUID string, and a paged list for a category addressed
 * by its SEO slug. GetList resolves the slug to a URL record and uses its EntityId to load the
 * news category. It rejects a missing or unpublished category before querying. The page query is
 * limited to the current working language and that category, and the factory then fills the paged
 * model from the results.
 */
using Ellevik.Api.Areas.Site.Factories;
using Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core;
using Ellevik.Services.NewsCenter;
using Ellevik.Services.Seo;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Areas.Site.Controllers;

[Route("api/[area]/news")]
public class NewsController : BaseSiteController
{
    #region Fields

    private readonly IWorkContext _workContext;
    private readonly INewsService _newsService;
    private readonly INewsCategoryService _newsCategoryService;
    private readonly IUrlRecordService _urlRecordService;
    private readonly INewsModelFactory _newsModelFactory;

    #endregion

    #region Ctor

    public NewsController(IWorkContext workContext,
        INewsService newsService,
        INewsCategoryService newsCategoryService,
        IUrlRecordService urlRecordService,
        INewsModelFactory newsModelFactory)
    {
        _workContext = workContext;
        _newsService = newsService;
        _newsCategoryService = newsCategoryService;
        _urlRecordService = urlRecordService;
        _newsModelFactory = newsModelFactory;
    }

    #endregion

    #region Methods

    /// <summary>
    /// gid is parsed with ToGuid. An article that cannot be found gets NotFound.
    /// </summary>
    [HttpGet("{gid}")]
    public async Task<IActionResult> Get(string gid)
    {
        var news = await _newsService.GetNewsByGuidAsync(gid.ToGuid());
        if (news == null)
            return Error(ResponseCode.NotFound, "该新闻信息不存在或已删除");

        var model = await _newsModelFactory.PrepareNewsModelAsync(new NewsModel(), news);

        return Json(model);
    }

    [HttpGet("list/{slug}")]
    public async Task<IActionResult> GetList(string slug = "", string searchText = "", int page = 1, int pageSize = 0)
    {
        var currentLanguage = await _workContext.GetSiteWorkingLanguageAsync();
        //查看该分类页是否存在
        var urlRecord = await _urlRecordService.GetBySlugAsync(slug);
        // An unknown slug here, and a missing or unpublished category below, both return NotFound
        // with an empty message.
        if (urlRecord == null)
            return Error(ResponseCode.NotFound, "");

        var newsCategory = await _newsCategoryService.GetEntityByIdAsync(urlRecord.EntityId);
        if (newsCategory is not { Published: true })
            return Error(ResponseCode.NotFound, "");

        // The query takes PageIndex and PageSize from this model rather than the raw page and
        // pageSize arguments, so whatever the model derives from them is what reaches the news
        // service.
        var model = new NewsPagedListModel
        {
            Page = page,
            PageSize = pageSize
        };
        //查看是否存在新闻
        var newsList = await _newsService.GetPagedListAsync(currentLanguage.Id, newsCategory?.Id ?? 0, searchText,
            model.PageIndex, model.PageSize);
        model = await _newsModelFactory.PrepareNewsPagedListModelAsync(model, newsList, newsCategory?.Id ?? 0);
        return Json(model);
    }

    #endregion
}
