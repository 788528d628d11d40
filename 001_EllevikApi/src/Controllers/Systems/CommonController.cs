/*
 * Runs maintenance actions chosen by a route segment: restarting the application through
 * IWebHelper or clearing the static cache through IStaticCacheManager.
 */
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using System;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Systems;

[Route("api/systems/[controller]")]
[ApiController]
public class CommonController : BaseAuthorizeController
{
    #region Fields

    private readonly IWebHelper _webHelper;
    private readonly IStaticCacheManager _staticCacheManager;
    #endregion

    #region Ctor

    public CommonController(IWebHelper webHelper,
        IStaticCacheManager staticCacheManager)
    {
        _webHelper = webHelper;
        _staticCacheManager = staticCacheManager;
    }

    #endregion


    #region Api

    [HttpGet("{type}")]
    public async Task<IActionResult> Get(string type)
    {
        // The match ignores case. An unrecognised type does nothing but still returns Success.
        switch (type.ToLower())
        {
            case "restartapplication":
                RestartApplication();
                break;

            case "clearcache":
                await ClearCacheAsync();
                break;

        }
        return Success();
    }

    #endregion

    /// <summary>
    /// Hands the restart to IWebHelper.RestartAppDomain, and the action returns Success once the
    /// call comes back.
    /// </summary>
    private void RestartApplication()
    {
        _webHelper.RestartAppDomain();
    }

    /// <summary>
    /// Awaits the whole cache clear before the request reports Success.
    /// </summary>
    private async Task ClearCacheAsync()
    {
        await _staticCacheManager.ClearAsync();
    }
}
