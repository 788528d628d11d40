/*
 * Builds the single JSON response shape { code, msg, data } used by controllers, where code is a
 * ResponseCode and, on errors, also the HTTP status. Filters and the exception handler call
 * CreateResponse directly so their bodies match, and ErrorAsync localizes its text before
 * delegating to Error.
 */
using System.Threading.Tasks;
using Ellevik.Core.Infrastructure;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Ellevik.Api.Framework.Controllers;

/// <summary>
/// 控制器基类：响应统一为 { code, msg, data }，错误时 HTTP 状态码即 code
/// </summary>
public abstract partial class BaseController : Controller
{
    #region Utilities

    /// <summary>
    /// 响应体；msg 为 null 时取响应码名称
    /// </summary>
    internal static object CreateResponse(ResponseCode code, string msg, object data = null)
    {
        // A null msg becomes the enum name, so NotFound with no message gives "NotFound".
        return new { code = (int)code, msg = msg ?? code.ToString(), data };
    }

    #endregion

    #region Methods

    /// <summary>
    /// 成功
    /// </summary>
    protected virtual IActionResult Success(object data = null)
    {
        return Json(CreateResponse(ResponseCode.OK, null, data));
    }

    /// <summary>
    /// 错误
    /// </summary>
    protected virtual IActionResult Error(ResponseCode code, string msg)
    {
        var result = Json(CreateResponse(code, msg));
        // Json leaves the status unset, which is sent as 200, so the error code is copied into the
        // HTTP status here.
        result.StatusCode = (int)code;

        return result;
    }

    /// <summary>
    /// 错误：消息按语言资源键取本地化文本，找不到资源时原样作为消息
    /// </summary>
    protected virtual async Task<IActionResult> ErrorAsync(ResponseCode code, string resourceKeyOrText = null)
    {
        var msg = resourceKeyOrText;
        if (!string.IsNullOrEmpty(resourceKeyOrText))
        {
            var localizationService = HttpContext?.RequestServices?.GetService<ILocalizationService>()
                ?? EngineContext.Current.Resolve<ILocalizationService>();
            var text = await localizationService.GetResourceAsync(resourceKeyOrText);
            // A null or empty lookup result keeps the argument itself as the message.
            if (!string.IsNullOrEmpty(text))
                msg = text;
        }

        return Error(code, msg);
    }

    #endregion
}
