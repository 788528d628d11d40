using Ellevik.Core;
using Ellevik.Core.Infrastructure;
using Ellevik.Services.Common.Parameters;

namespace Ellevik.Services.Common;

/// <summary>
/// Represents the HTTP client to request current store
/// </summary>
public class StoreHttpClient
{
    #region Fields

    private readonly HttpClient _httpClient;

    #endregion

    #region Ctor

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="client">HTTP client</param>
    /// <param name="webHelper">Web helper</param>
    public StoreHttpClient(HttpClient client, IWebHelper webHelper)
    {
        //configure client
        client.BaseAddress = new Uri(webHelper.GetStoreLocation());

        _httpClient = client;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Keep the Ellevik application alive by making periodic requests
    /// </summary>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task KeepAliveAsync()
    {
        // The current store is resolved on each call. Trimming the trailing slash leaves exactly
        // one separator before the keep-alive path. An absolute store Url takes precedence over
        // BaseAddress.
        var url = EngineContext.Current.Resolve<IStoreContext>().GetCurrentStore()
            .Url.TrimEnd('/') + "/" + EllevikCommonDefaults.KeepAlivePath;
        await _httpClient.GetStringAsync(url);
    }

    #endregion
}
