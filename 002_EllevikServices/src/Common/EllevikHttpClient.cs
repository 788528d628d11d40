using System.Net;
using Ellevik.Core;
using Ellevik.Services.Common.Parameters;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;

namespace Ellevik.Services.Common;

/// <summary>
/// Represents the HTTP client to request the official site services
/// </summary>
public class EllevikHttpClient
{
    #region Fields

    private readonly HttpClient _httpClient;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ILanguageService _languageService;
    private readonly IStoreContext _storeContext;
    private readonly IWebHelper _webHelper;
    private readonly IWorkContext _workContext;

    #endregion

    #region Ctor

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="client">HTTP client</param>
    /// <param name="httpContextAccessor">HTTP context accessor</param>
    /// <param name="languageService">Language service</param>
    /// <param name="storeContext">Store context</param>
    /// <param name="webHelper">Web helper</param>
    /// <param name="workContext">Work context</param>
    public EllevikHttpClient(HttpClient client,
        IHttpContextAccessor httpContextAccessor,
        ILanguageService languageService,
        IStoreContext storeContext,
        IWebHelper webHelper,
        IWorkContext workContext)
    {
        //configure client
        client.BaseAddress = new Uri("https://www.renvizo.com/");
        // Calls through this client fail after 5 seconds unless a method raises the limit first.
        client.Timeout = TimeSpan.FromSeconds(5);
        client.DefaultRequestHeaders.Add(HeaderNames.UserAgent, "renvizo-4.1");

        _httpClient = client;
        _httpContextAccessor = httpContextAccessor;
        _languageService = languageService;
        _storeContext = storeContext;
        _webHelper = webHelper;
        _workContext = workContext;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Check whether the HTTP client can make successful HTTP connections
    /// </summary>
    /// <returns>Task</returns>
    public virtual async Task PingAsync()
    {
        // GetStringAsync throws on a non-success status or a timeout, so finishing without an
        // error means the site was reachable.
        await _httpClient.GetStringAsync("/");
    }

    /// <summary>
    /// Inform alerts about store installation completion
    /// </summary>
    /// <param name="email">Email</param>
    /// <param name="languageCode">Language code</param>
    /// <param name="culture">Culture</param>
    /// <returns>Return the task result contains the received response</returns>
    public virtual async Task<string> InstallationCompletedAsync(string email, string languageCode, string culture)
    {
        //try to get store host address
        var isLocalhost = _webHelper.IsLocalRequest(_httpContextAccessor.HttpContext.Request);

        //create request
        var uri = string.Format(EllevikCommonDefaults.EllevikInstallationCompletedPath,
            "4.1", isLocalhost, WebUtility.UrlEncode(email),
            _webHelper.GetStoreLocation(), languageCode, culture).ToLowerInvariant();

        //send request with a long timeout
        _httpClient.Timeout = TimeSpan.FromSeconds(30);
        // The whole URI, including the email and store location, is lowercased above. The
        // 30-second timeout also stays on this instance for later calls.
        return await _httpClient.GetStringAsync(uri);
    }

    /// <summary>
    /// Returns the raw response body. The path is relative to the base address set in the
    /// constructor.
    /// </summary>
    public virtual async Task<string> GetExtensionsVersionsAsync()
    {
        var uri = EllevikCommonDefaults.EllevikExtensionsVersionsPath.ToLowerInvariant();
        return await _httpClient.GetStringAsync(uri);
    }
    #endregion
}
