/*
 * Exposes two lookups keyed by a language code. One returns that language's localization resource
 * values as JSON, and the other makes it the site's working language through the work context.
 * Both resolve the code with GetLanguageByCodeAsync first and return a NotFound error when no
 * language matches, so nothing is loaded or changed for an unknown code.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Core;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Areas.Site.Controllers;

[Route("api/[area]/[controller]")]
[ApiController]
public class LanguageController : BaseSiteController
{
    #region Fields

    private readonly ILocalizationService _localizationService;
    private readonly ILanguageService _languageService;
    private readonly IWorkContext _workContext;

    #endregion

    #region Ctor

    public LanguageController(ILocalizationService localizationService,
        ILanguageService languageService,
        IWorkContext workContext)
    {
        _localizationService = localizationService;
        _languageService = languageService;
        _workContext = workContext;
    }

    #endregion

    [HttpGet("{lang}")]
    public async Task<IActionResult> Get(string lang)
    {
        var language = await _languageService.GetLanguageByCodeAsync(lang);
        if (language == null)
            return Error(ResponseCode.NotFound, "语言类型不存在");
        var keyValuePairs = await _localizationService.GetResourceValuesAsync(language.Id);
        return Json(keyValuePairs);
    }

    [HttpGet("switch/{lang}")]
    public async Task<IActionResult> Switch(string lang)
    {
        var language = await _languageService.GetLanguageByCodeAsync(lang);
        if (language == null)
            return Error(ResponseCode.NotFound, "语言类型不存在");
        // On success only a status is returned, so callers fetch the new language's resources
        // separately, for example through Get.
        await _workContext.SetSiteWorkingLanguageAsync(language);
        return Success();
    }
}
