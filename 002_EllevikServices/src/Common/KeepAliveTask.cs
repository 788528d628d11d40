using Ellevik.Services.ScheduleTasks;

namespace Ellevik.Services.Common;

/// <summary>
/// Represents a task for keeping the site alive
/// </summary>
public class KeepAliveTask : IScheduleTask
{
    #region Fields

    private readonly StoreHttpClient _storeHttpClient;

    #endregion

    #region Ctor

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="storeHttpClient">Store HTTP client</param>
    public KeepAliveTask(StoreHttpClient storeHttpClient)
    {
        _storeHttpClient = storeHttpClient;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Executes a task
    /// </summary>
    public async Task ExecuteAsync()
    {
        // The request itself keeps the app active. KeepAliveMiddleware answers it without running
        // later middleware.
        await _storeHttpClient.KeepAliveAsync();
    }

    #endregion
}
