/*
 * Builds the language list model returned by the API. It reads all languages from the language
 * service with hidden ones excluded, turns each into an anonymous row of display fields, and
 * reports the count of that list as Total.
 */
using Ellevik.Api.Models.Localization;
using Ellevik.Core;
using Ellevik.Core.Configuration;
using Ellevik.Core.Domain.Localization;
using Ellevik.Services.Localization;

namespace Ellevik.Api.Factories.Localization;
public class LanguageModelFactory : ILanguageModelFactory
{
    private readonly ILanguageService _languageService;

    public LanguageModelFactory(ILanguageService languageService)
    {
        _languageService = languageService;
    }

    #region Methods

    /// <summary>
    /// 准备LanguagePagedListModel
    /// </summary>
    /// <returns></returns>
    public virtual async Task<LanguagePagedListModel> PrepareLanguagePagedListModelAsync()
    {
        var languages = await _languageService.GetAllLanguagesAsync(showHidden: false);

        // Total is counted on the same list that DataSource projects, so it matches the row count.
        // Each flag file name is substituted into the FlagImagePath format string to build its
        // path.
        var model = new LanguagePagedListModel()
        {
            DataSource = languages
                .Select(language => new
                {
                    id = language.Id,
                    name = language.LanguageName,
                    culture = language.LanguageCulture,
                    uniqueSeoCode = language.UniqueCode,
                    flagImageFileName =
                        string.Format(EllevikConfigurationDefaults.FlagImagePath, language.FlagImageFileName),
                    active = language.Active
                }),

            Total = languages.Count
        };
        return model;
    }


    #endregion
}
