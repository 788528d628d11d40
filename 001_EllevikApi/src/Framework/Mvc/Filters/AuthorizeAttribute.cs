/*
 * Rejects requests with a 401 JSON body unless an authenticated user is found or the check is
 * switched off. The attribute passes its flag to the nested filter through TypeFilterAttribute
 * arguments, and the filter consults the action-level attribute before its own flag.
 */
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Data;
using Ellevik.Services.Auth;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace Ellevik.Api.Framework.Mvc.Filters;

/// <summary>
/// 登录验证：没有已登录的有效用户时返回 401；方法上的特性优先于控制器上的
/// </summary>
public partial class AuthorizeAttribute : TypeFilterAttribute
{
    #region Ctor

    public AuthorizeAttribute(bool ignore) : base(typeof(AuthorizeFilter))
    {
        IgnoreFilter = ignore;
        // Arguments feed the AuthorizeFilter constructor, which is how ignore reaches the filter.
        Arguments = new object[] { ignore };
    }

    #endregion

    #region Properties

    /// <summary>
    /// 是否跳过验证
    /// </summary>
    public bool IgnoreFilter { get; }

    #endregion

    #region Nested filter

    /// <summary>
    /// 登录验证过滤器
    /// </summary>
    private class AuthorizeFilter : IAsyncAuthorizationFilter
    {
        private readonly bool _ignoreFilter;

        public AuthorizeFilter(bool ignoreFilter)
        {
            _ignoreFilter = ignoreFilter;
        }

        public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
        {
            var actionFilter = context.ActionDescriptor.FilterDescriptors
                .Where(descriptor => descriptor.Scope == FilterScope.Action)
                .Select(descriptor => descriptor.Filter)
                .OfType<AuthorizeAttribute>()
                .FirstOrDefault();

            // With a controller marked false and an action marked true, both filter instances
            // skip, since each reads the action's flag; derived attributes such as
            // AuthorizeSiteAttribute match too.
            if (actionFilter?.IgnoreFilter ?? _ignoreFilter)
                return;

            // 未安装时没有用户可登录
            if (DataSettingsManager.IsDatabaseInstalled())
            {
                var authService = context.HttpContext.RequestServices.GetRequiredService<IAuthService>();
                if (await authService.GetAuthUserinfoAsync() != null)
                    return;
            }

            // Reached when the database is not installed or no user info is found; a null msg
            // yields "Unauthorized".
            context.Result = new JsonResult(BaseController.CreateResponse(ResponseCode.Unauthorized, null))
            {
                StatusCode = (int)ResponseCode.Unauthorized
            };
        }
    }

    #endregion
}
