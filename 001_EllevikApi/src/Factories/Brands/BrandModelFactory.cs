/*
 * Builds and saves brand models: an edit form with per-language brand names, a drop-down of the
 * brands linked to a customer, and the rows of a paged brand grid. Create and edit share
 * PostBrandModelAsync, which inserts or updates the entity and then saves every submitted locale
 * through UpdateLocalesAsync. Per-language names are read with ILocalizationService and written
 * with ILocalizedEntityService, and ILocalizedModelFactory builds the locale entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Rendering;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Brands;
using Ellevik.Core;
using Ellevik.Core.Domain.Brands;
using Ellevik.Services.Brands;
using Ellevik.Services.Customers;
using Ellevik.Services.Security;
using Ellevik.Services.Localization;
using Ellevik.Api.Factories.Localization;

namespace Ellevik.Api.Factories.Brands;


/// <summary>
/// Represents the brand model factory implementation
/// </summary>
public class BrandModelFactory : IBrandModelFactory
{
    #region Fields

    private readonly IBrandService _brandService;
    private readonly ICustomerBrandService _customerBrandService;
    private readonly ILocalizedEntityService _localizedEntityService;
    private readonly ILocalizationService _localizationService;
    private readonly ILocalizedModelFactory _localizedModelFactory;

    #endregion

    #region Ctor

    public BrandModelFactory(
        IBrandService brandService, 
        ICustomerBrandService customerBrandService, 
        ILocalizedEntityService localizedEntityService, 
        ILocalizationService localizationService, 
        ILocalizedModelFactory localizedModelFactory
        )
    {
        _brandService = brandService;
        _customerBrandService = customerBrandService;
        _localizedEntityService = localizedEntityService;
        _localizationService = localizationService;
        _localizedModelFactory = localizedModelFactory;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Prepare brand model
    /// </summary>
    /// <param name="model">Brand model</param>
    /// <param name="brand">Brand</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task<BrandModel> PrepareBrandModelAsync(BrandModel model, Brand brand)
    {
        // Stays null for a new brand, so the localized factory gets no action that fills names
        // into the locale entries.
        Func<BrandLocalizedModel, int, Task> localizedModelConfiguration = null;

        //fill in model values from the entity
        if (brand == null)
        {
            // A new brand starts out active.
            model.Active = true;
        }
        else
        {
            model = brand.ToModel<BrandModel>();
            // Runs once per language, filling that language's stored BrandName into the matching
            // locale entry.
            localizedModelConfiguration = async (locale, languageId) =>
            {
                locale.BrandName = await _localizationService.GetLocalizedAsync(brand, entity => entity.BrandName, languageId, false, false);
            };
        }

        model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync<BrandLocalizedModel>(localizedModelConfiguration);

        return model;
    }

    /// <summary>
    /// Create maps a new entity from the model, while edit loads the brand by model.Id and copies
    /// the submitted values onto it; both paths then save the locales.
    /// </summary>
    public virtual async Task<BrandModel> PostBrandModelAsync(BrandModel model, SubmitMethod method = SubmitMethod.Create)

    {

        Brand brand;

        if (method == SubmitMethod.Create)
        {
            //fill entity from model
            brand = model.ToEntity<Brand>();

            //insert the new entity
            await _brandService.InsertAsync(brand);
        }
        else
        {
            //get brand entity by id
            brand = await _brandService.GetEntityByIdAsync(model.Id);

            brand = model.ToEntity(brand);

            await _brandService.UpdateAsync(brand);
        }

        // Runs after the insert or update so that both paths save locales against the same entity
        // the service just handled.
        await UpdateLocalesAsync(brand, model);

        // prepare model
        model.Id = brand.Id;

        return model;
    }

    public virtual async Task<IList<SelectListItem>> PrepareBrandSelectListItemAsync(int customerId = 0)
    {
        // Loads the brand links for the given customer and turns each one into an option, fetching
        // its brand by BrandId, one service call per link.
        var x = await _customerBrandService.GetListAsync(customerId);

        return await x.SelectAwait(async cb =>
            {
                var b = await _brandService.GetEntityByIdAsync(cb.BrandId);

                return new SelectListItem {Text = b.BrandName, Value = b.Id.ToString()};
            }
        ).ToListAsync();
    }
    public virtual async Task<BrandPagedListModel> PrepareBrandPagedListModelAsync(BrandPagedListModel model,
        IPagedList<Brand> brandPagedList)
    {
        //prepare grid model
        model = new BrandPagedListModel
        {
            DataSource = await brandPagedList.SelectAwait(async brand =>
            {
                // Each row is a dictionary whose keys are the column names the grid reads: id,
                // brandNo, brandName, inHouseBrand and active.
                var d = new Dictionary<string, object>
                {
                    { "id", brand.Id },
                    { "brandNo", brand.BrandNo }
                };
                // Shows the brand name in the current language and falls back to the default value
                // when no translation exists.
                d.Add("brandName", await _localizationService.GetLocalizedAsync(brand, x => x.BrandName, returnDefaultValue: true, ensureTwoPublishedLanguages: true));
                d.Add("inHouseBrand", brand.InHouseBrand);
                d.Add("active", brand.Active);
                return d;
            }).ToListAsync()
        };
        model.LoadPagedList(brandPagedList);

        return model;
    }
    #endregion
    #region Utilities

    /// <summary>
    /// Update locales
    /// </summary>
    /// <param name="brand">Brand</param>
    /// <param name="model">Model</param>
    protected virtual async Task UpdateLocalesAsync(Brand brand, BrandModel model)
    {
        // Saves the submitted BrandName once for each locale entry, keyed by that entry's
        // LanguageId.
        foreach (var localized in model.Locales)
        {
            await _localizedEntityService.SaveLocalizedValueAsync(brand,
                x => x.BrandName,
                localized.BrandName,
                localized.LanguageId);
        }
    }

    #endregion
}
