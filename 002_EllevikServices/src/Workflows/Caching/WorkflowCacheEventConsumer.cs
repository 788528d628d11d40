using Ellevik.Core.Domain.Workflows;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Workflows.Caching
{
    /// <summary>
    /// Represents Workflow cache event consumer (used for caching across several services)
    /// </summary>
    public class WorkflowCacheEventConsumer : CacheEventConsumer<Workflow>
    {
        #region Methods

        /// <summary>
        /// Clear cache data
        /// </summary>
        /// <param name="entity">Entity</param>
        /// <param name="entityEventType">Entity event type</param>
        protected override async Task ClearCacheAsync(Workflow entity, EntityEventType entityEventType)
        {
            // Only the base clearing runs for a Workflow, on every event type. Keys tied to this
            // entity would be removed here.
            await base.ClearCacheAsync(entity, entityEventType);
        }

        #endregion Methods
    }
}
