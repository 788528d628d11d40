/*
 * Clears cached data when a News entity changes. On delete it first removes entries under the news
 * comments number prefix, passing the news entity with the prefix. It then runs the base
 * consumer's clearing for every event type.
 */
using System.Threading.Tasks;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Services.Caching;

namespace Ellevik.Services.NewsCenter.Caching
{
    /// <summary>
    /// Represents a news item cache event consumer
    /// </summary>
    public class NewsCacheEventConsumer : CacheEventConsumer<News>
    {
        protected override async Task ClearCacheAsync(News entity, EntityEventType entityEventType)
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
