using Ellevik.Api.Areas.Site.Models;
using Ellevik.Core;
using Ellevik.Core.Domain.NewsCenter;

namespace Ellevik.Api.Areas.Site.Factories;

/// <summary>
/// Fills models the caller creates and returns them filled. newsCategoryId defaults to 0 when no
/// category is given.
/// </summary>
public interface INewsModelFactory
{
    /// <summary>
    /// 准备新闻模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="news"></param>
    /// <returns></returns>
    Task<NewsModel> PrepareNewsModelAsync(NewsModel model, News news);

    /// <summary>
    /// 准备新闻分页模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="newsPagedList"></param>
    /// <param name="newsCategoryId"></param>
    /// <returns></returns>
    Task<NewsPagedListModel> PrepareNewsPagedListModelAsync(NewsPagedListModel model, IPagedList<News> newsPagedList,
        int newsCategoryId = 0);
}
