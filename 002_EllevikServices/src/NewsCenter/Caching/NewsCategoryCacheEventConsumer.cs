/*
 * Clears cached data when a NewsCategory changes. On delete it removes entries under the news
 * comments number prefix, passing the category entity as the prefix argument. The base consumer's
 * clearing then runs for every event type.
 */
using System.Threading.Tasks;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Services.Caching;

namespace Ellevik.Services.NewsCenter.Caching
{
    /// <summary>
    /// Represents a news category cache event consumer
    /// </summary>
    public class NewsCategoryCacheEventConsumer : CacheEventConsumer<NewsCategory>
    {
        protected override async Task ClearCacheAsync(NewsCategory entity, EntityEventType entityEventType)
        {
            if (entityEventType == EntityEventType.Delete)
            {
                //clear this entity cache
                await RemoveByPrefixAsync(EllevikNewsDefaults.NewsCommentsNumberPrefix, entity);
            }

            await base.ClearCacheAsync(entity, entityEventType);
        }
    }
}
