using Ellevik.Core.Caching;
using Ellevik.Services.ScheduleTasks;

namespace Ellevik.Services.Caching;

/// <summary>
/// Represents a task for clearing cache
/// </summary>
public class ClearCacheTask : IScheduleTask
{
    #region Fields

    private readonly IStaticCacheManager _staticCacheManager;

    #endregion

    #region Ctor

    public ClearCacheTask(IStaticCacheManager staticCacheManager)
    {
        _staticCacheManager = staticCacheManager;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Executes a task
    /// </summary>
    public async Task ExecuteAsync()
    {
        // Each run clears the whole cache of the injected manager rather than a prefix, so every
        // cached entry must be rebuilt afterwards.
        await _staticCacheManager.ClearAsync();
    }

    #endregion
}
