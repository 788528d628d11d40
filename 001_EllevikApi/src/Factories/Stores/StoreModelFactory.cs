/*
 * Turns the stored languages into drop-down items for a picker. The constructor keeps a language
 * service and a store context, and PrepareLanguageListAsync asks both of them for data.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Core.Domain.Localization;
using Ellevik.Services.Localization;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;

namespace Ellevik.Api.Factories.Stores;

public class StoreModelFactory : IStoreModelFactory
{
    #region
    private ILanguageService _languageService;
    private IStoreContext _storeContext;
    public StoreModelFactory(ILanguageService languageService, IStoreContext storeContext)
    {
        _languageService = languageService;
        _storeContext = storeContext;
    }

    #endregion
    /// <summary>
    /// 準備語系下拉選單
    /// </summary>
    /// <param name="defaultItemValue">預設項目</param>
    /// <returns></returns>
    public virtual async Task<IEnumerable<SelectListItem>> PrepareLanguageListAsync(int? defaultItemValue = 0)
    {
        var currentStoreId = (await _storeContext.GetCurrentStoreAsync()).Id;
        var allLanguages = await _languageService.GetAllLanguagesAsync();
        // The projection is deferred, so every enumeration of the result runs it again. Each
        // item's Value is the language's UniqueCode, but Selected compares the language's Id with
        // defaultItemValue, so a null argument selects nothing.
        return allLanguages.Select(l =>
        {
            var languageModel = new SelectListItem
            {
                Text = l.LanguageName,
                Value = l.UniqueCode,
                Selected = l.Id == defaultItemValue
            };

            return languageModel;
        });
    }
}
