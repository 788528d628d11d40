using Ellevik.Api.Framework.Mvc.Filters;
using Ellevik.Core;
using Ellevik.Core.Domain.Stores;
using Ellevik.Core.Infrastructure;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Areas.Site.Controllers;

/// <summary>
/// 前台控制器
/// </summary>
[Area("site")]
[AuthorizeSite(false)]
public abstract class BaseSiteAuthorizeController : Api.Framework.Controllers.BaseController
{
    /// <summary>
    /// 当前商店
    /// </summary>
    protected Store CurrentStore => EngineContext.Current.Resolve<IStoreContext>().GetCurrentStoreAsync().Result;
}
