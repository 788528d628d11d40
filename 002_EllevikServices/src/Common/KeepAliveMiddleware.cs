using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Data;
using Ellevik.Services.Common.Parameters;
using Microsoft.AspNetCore.Http;

namespace Ellevik.Services.Common;

/// <summary>
/// Represents middleware that allows to keep web application constantly running
/// </summary>
public class KeepAliveMiddleware
{
    #region Fields

    private readonly RequestDelegate _next;
    
    #endregion
    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="next">Next</param>
    public KeepAliveMiddleware(RequestDelegate next)
    {
        _next = next;
    }

    #region Methods

    /// <summary>
    /// Invoke middleware actions
    /// </summary>
    /// <param name="context">Context</param>
    /// <param name="webHelper">WebHelper</param>
    /// <returns>Task</returns>
    public async Task InvokeAsync(HttpContext context, IWebHelper webHelper)
    {
        // Before installation the keep-alive check is skipped, and every request continues down
        // the pipeline.
        if (DataSettingsManager.IsDatabaseInstalled())
        {
            var keepAliveUrl = $"{webHelper.GetStoreLocation()}{EllevikCommonDefaults.KeepAlivePath}";
            var currentUrl = webHelper.GetThisPageUrl(false);

            // This is a prefix match, so keep-alive URLs with a query string still match.
            // Returning without calling _next ends the request with an empty response.
            if (currentUrl.StartsWith(keepAliveUrl, StringComparison.InvariantCultureIgnoreCase))
                return;
        }

        await _next(context);
    }

    #endregion
}
