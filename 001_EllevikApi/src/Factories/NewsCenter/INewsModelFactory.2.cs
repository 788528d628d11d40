using Ellevik.Api.Models.NewsCenter;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.NewsCenter;

namespace Ellevik.Api.Factories.NewsCenter
{
    /// <summary>
    /// 新闻 model factory interface
    /// </summary>
    public partial interface INewsModelFactory
    {
        /// <summary>
        /// 准备新闻model
        /// </summary>
        Task<NewsModel> PrepareNewsModelAsync(NewsModel model, News news);

        /// <summary>
        /// 准备新闻 list 预载入 model
        /// </summary>
        /// <param name="preModel">新闻 list 预载入model</param>
        Task<NewsListPreModel> PrepareNewsListPreModelAsync(NewsListPreModel preModel);

        /// <summary>
        /// 准备新闻分页 list model
        /// </summary>
        Task<NewsPagedListModel> PrepareNewsPagedListModelAsync(NewsPagedListModel model, IPagedList<News> newsPagedList);
    }
}
