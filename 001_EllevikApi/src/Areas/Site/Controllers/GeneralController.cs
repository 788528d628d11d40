/*
 * Builds the single payload a site front end loads at start: header and footer menus, the
 * available languages, the working language's code and its localized resource strings, and store
 * details. Get reads the working language from the work context before loading resources, because
 * its Id selects which resource values are loaded and its UniqueCode becomes Lang, so both
 * describe the same language. Store fields come from CurrentStore, supplied by the base
 * controller.
 */
using Ellevik.Api.Areas.Site.Factories;
using Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Areas.Site.Controllers;

[Route("api/[area]/general")]
public class GeneralController : BaseSiteController
{
    #region Fields

    private readonly IWorkContext _workContext;
    private readonly ILanguageService _languageService;
    private readonly ILocalizationService _localizationService;
    private readonly ICommonFactory _commonFactory;

    #endregion

    #region Ctor

    public GeneralController(IWorkContext workContext,
        ILanguageService languageService,
        ILocalizationService localizationService,
        ICommonFactory commonFactory)
    {
        _workContext = workContext;
        _languageService = languageService;
        _localizationService = localizationService;
        _commonFactory = commonFactory;
    }

    #endregion

    [HttpGet]
    public async Task<IActionResult> Get()
    {
        // Two menu sets are prepared separately, one for ModulePurpose.Site and one for
        // ModulePurpose.SiteFootbar, and are returned as Menus and Footbars.
        var menus = await _commonFactory.PrepareMenuModelAsync(ModulePurpose.Site);
        var footbars = await _commonFactory.PrepareMenuModelAsync(ModulePurpose.SiteFootbar);
        var language = await _workContext.GetSiteWorkingLanguageAsync();
        var languages = await _languageService.GetUserLanguagesAsync();
        var keyValuePairs = await _localizationService.GetResourceValuesAsync(language.Id);

        // Log is a fixed relative asset path and is not read from the store.
        var storeModel = new StoreSiteModel
        {
            StoreName = CurrentStore.StoreName,
            Log = "assets/images/logo.png",
            Lang = language.UniqueCode,
            ICP = CurrentStore.ICP,
            Address = CurrentStore.CompanyAddress
        };
        var generalModel = new GeneralModel
        {
            Store = storeModel,
            Menus = menus,
            Languages = languages,
            Footbars = footbars,
            LocaleResources = keyValuePairs
        };
        return Json(generalModel);
    }
}
