using Ellevik.Api.Models.NewsCenter;
using Ellevik.Core;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Factories.NewsCenter;

/// <summary>
/// 新闻公告模型工厂接口
/// </summary>
public partial interface INewsModelFactory
{
    /// <summary>
    /// 准备NewsModel
    /// </summary>
    /// <param name="model">传入的模型</param>
    /// <param name="news">详情实体</param>
    /// <returns></returns>
    Task<NewsModel> PrepareNewsModelAsync(NewsModel model, News news);


    /// <summary>
    /// 准备新闻列表模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="newsPagedList"></param>
    /// <returns></returns>
    Task<NewsPagedListModel> PrepareNewsPagedListModelAsync(
        NewsPagedListModel model, IPagedList<News> newsPagedList);

    /// <summary>
    /// NewsListPreModel数据准备
    /// </summary>
    /// <param name="newsListPreModel"></param>
    /// <returns></returns>
    Task<NewsListPreModel> PrepareNewsListPreModelAsync(NewsListPreModel newsListPreModel);

}
