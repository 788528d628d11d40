using System.Threading.Tasks;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Services.Caching;

namespace Ellevik.Services.NewsCenter.Caching
{
    /// <summary>
    /// Represents a news item comment cache event consumer
    /// </summary>
    public class NewsCommentCacheEventConsumer : CacheEventConsumer<NewsComment>
    {
        /// <summary>
        /// Any change to a comment drops its news item's cached counts across all stores and
        /// approval filters.
        /// </summary>
        protected override async Task ClearCacheAsync(NewsComment entity)
        {
            //clear this entity cache
            await RemoveByPrefixAsync(EllevikNewsDefaults.NewsCommentsNumberPrefix, entity.NewsId);
        }
    }
}
