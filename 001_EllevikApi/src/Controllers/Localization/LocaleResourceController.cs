/*
 * Returns localized resource values for the caller's working language, or for language id 1 when
 * the auth service reports no signed-in user. The user check runs first, so the work context is
 * consulted only for an authenticated request.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core;
using Ellevik.Services.Auth;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Localization
{
    /// <summary>
    /// 语言资源接口
    /// </summary>
    [Route("api/localization/[controller]")]
    [ApiController]
    public class LocaleResourceController : BaseController
    {
        #region --Fields--
        private readonly IAuthService _authService;
        private readonly ILocalizationService _localizationService;
        private readonly IWorkContext _workContext;
        #endregion

        #region --Constructor--
        /// <summary>
        /// Ctor
        /// </summary>
        public LocaleResourceController(
            IAuthService authService,
            ILocalizationService localizationService,
            IWorkContext workContext)
        {
            this._authService = authService;
            this._localizationService = localizationService;
            this._workContext = workContext;
        }
        #endregion

        [HttpGet()]
        public async Task<IActionResult> Get()
        {
            // This fallback id is kept unless the user lookup below returns someone.
            var languageId = 1;
            var userinfo = await _authService.GetAuthUserinfoAsync();
            if (userinfo != null)
            {
                // Takes only the Id from the working language that the work context resolves.
                languageId = await _workContext.GetWorkingLanguageAsync().GetAsync(m => m.Id);
            }
            var resources = await _localizationService.GetResourceValuesAsync(languageId);
            return Json(resources);
        }
    }
}
