/*
 * Builds one localized model per language returned by the language service, in the order they are
 * returned. Each model gets the language id, the upper-cased unique code and a flag image path,
 * and then an optional callback fills in the rest. The callback receives the new model and its
 * language id, and it is awaited before the next language's model is built.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Configuration;
using Ellevik.Core.Domain.Localization;
using Ellevik.Api.Framework.Models;
using Ellevik.Services.Localization;
using System.Linq;

namespace Ellevik.Api.Factories.Localization
{
    /// <summary>
    /// Represents the localized model factory implementation
    /// </summary>
    public partial class LocalizedModelFactory : ILocalizedModelFactory
    {
        #region Fields

        private readonly ILanguageService _languageService;

        #endregion

        #region Ctor

        public LocalizedModelFactory(ILanguageService languageService)
        {
            _languageService = languageService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prepare localized models
        /// </summary>
        /// <typeparam name="T">Localized model type</typeparam>
        /// <param name="configure">Configure localized model</param>
        /// <returns>List of localized models</returns>
        public virtual async Task<IList<T>> PrepareLocalizedModelsAsync<T>(Func<T, int, Task> configure = null)
            where T : ILocalizedLocaleModel
        {
            var languages = await _languageService.GetAllLanguagesAsync();

            //localized models
            var models = await languages.SelectAwait(async language =>
            {
                //create localized model
                var localizedModel = Activator.CreateInstance<T>();
                localizedModel.LanguageId = language.Id;
                localizedModel.UniqueCode = language.UniqueCode.ToUpper();
                localizedModel.FlagImage =
                    string.Format(EllevikConfigurationDefaults.FlagImagePath, language.FlagImageFileName);

                // Without a callback, the models carry only the language fields set above.
                if (configure != null)
                    await configure(localizedModel, localizedModel.LanguageId);

                return localizedModel;
            }).ToListAsync();

            return models;
        }

        #endregion
    }
}
