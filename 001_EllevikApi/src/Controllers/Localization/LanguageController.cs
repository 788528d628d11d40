/*
 * Serves localized resource values for a language chosen by its code, and lets the caller make
 * that language its working language. Both actions first resolve the code through the language
 * service and answer NotFound when no language matches. An unknown code therefore never reaches
 * the resource lookup or the work context.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Core;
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
    public class LanguageController : BaseAuthorizeController
    {
        #region --Fields--
        private readonly ILocalizationService _localizationService;
        private readonly ILanguageService _languageService;
        private readonly IWorkContext _workContext;
        #endregion

        #region --Constructor--
        /// <summary>
        /// Ctor
        /// </summary>
        public LanguageController(
            ILocalizationService localizationService,
            ILanguageService languageService,
            IWorkContext workContext)
        {
            this._localizationService = localizationService;
            this._languageService = languageService;
            this._workContext = workContext;
        }
        #endregion

        [HttpGet("{lang}")]
        public async Task<IActionResult> Get(string lang)
        {
            var language = await _languageService.GetLanguageByCodeAsync(lang);
            if (language == null)
            {
                return Error(ResponseCode.NotFound, "语言类型不存在");
            }
            // Resources are keyed by the resolved language's Id, not by the code taken from the
            // route.
            var resources = await _localizationService.GetResourceValuesAsync(language.Id);
            return Json(resources);
        }

        [HttpGet("switch/{lang}")]
        public async Task<IActionResult> Switch(string lang)
        {
            var language = await _languageService.GetLanguageByCodeAsync(lang);
            if (language == null)
            {
                return Error(ResponseCode.NotFound, "语言类型不存在");
            }
            // Only the work context changes here; the success response carries no resource values.
            await _workContext.SetWorkingLanguageAsync(language);
            return Success();
        }
    }
}
