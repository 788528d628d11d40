/*
 * Returns the language list built by ILanguageModelFactory as JSON, taking no paging or filter
 * input from the request.
 */
using System.Threading.Tasks;
using Ellevik.Api.Factories.Localization;
using Ellevik.Api.Framework.Controllers;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Systems;

[Route("api/systems/[controller]")]
[ApiController]
public class LanguageConfigController : BaseAuthorizeController
{
    #region Fields

    private readonly ILanguageModelFactory _languageModelFactory;
    #endregion

    #region Ctor

    public LanguageConfigController(ILanguageModelFactory languageModelFactory)
    {
        _languageModelFactory = languageModelFactory;
    }

    #endregion


    #region Api

    [HttpGet("list")]
    public async Task<IActionResult> GetList()
    {

        // The factory is called with no arguments, so nothing in the query string narrows the
        // result.
        var model = await _languageModelFactory.PrepareLanguagePagedListModelAsync();
        return Json(model);

    }

    #endregion
}
