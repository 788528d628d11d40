/*
 * Builds and saves advertising models: an edit form keyed by a Guid, the list page's filters, and
 * the rows of a paged advertising grid. PrepareAdvertisingModelAsync either fills defaults for a
 * new advertisement or copies an existing one, then attaches the language and advertising-type
 * drop-downs from the store and advertising-type model factories. PostAdvertisingModelAsync turns
 * a submitted model into a new or updated entity, resolving the language from its code and storing
 * an uploaded picture through the picture mapping service. Language is carried in the model as a
 * code and in the entity as an id, so every path converts between the two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Ad;
using Ellevik.Core;
using Ellevik.Core.Domain.Ad;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Stores;
using Ellevik.Services.Ad;
using Ellevik.Services.Localization;
using Ellevik.Services.Logging;
using Ellevik.Services.Media;
using Ellevik.Services.Security;
using Ellevik.Services.Stores;
using Ellevik.Services.Seo;
 using Ellevik.Api.Factories.Stores;
using Ellevik.Api.Factories.Localization;

namespace Ellevik.Api.Factories.Ad;


public class AdvertisingModelFactory : IAdvertisingModelFactory
{
    #region Fields

    private readonly IAdvertisingService _advertisingService;
    private readonly IAdvertisingTypeService _advertisingTypeService;
    private readonly ILanguageService _languageService;
    private readonly IPictureService _pictureService;
    private readonly IPictureMappingService _pictureMappingService;
    private readonly IStoreModelFactory _storeModelFactory;
    private readonly IAdvertisingTypeModelFactory _advertisingTypeModelFactory;

    #endregion

    #region Ctor

    public AdvertisingModelFactory(IStoreContext storeContext, IAdvertisingService advertisingService, IAdvertisingTypeService advertisingTypeService, IUrlRecordService urlRecordService, ILanguageService languageService, IPictureService pictureService, IPictureMappingService pictureMappingService, IStoreModelFactory storeModelFactory, IAdvertisingTypeModelFactory advertisingTypeModelFactory)
    {
        _advertisingService = advertisingService;
        _advertisingTypeService = advertisingTypeService;
        _languageService = languageService;
        _pictureService = pictureService;
        _pictureMappingService = pictureMappingService;
        _storeModelFactory = storeModelFactory;
        _advertisingTypeModelFactory = advertisingTypeModelFactory;
    }

    #endregion

    #region Methods


    public virtual async Task<AdvertisingModel> PrepareAdvertisingModelAsync(AdvertisingModel model, Advertising advertising)
    {
        // A new advertisement gets the language returned by GetLanguageByCodeAsync(null, true), an
        // empty target URL and Published set to true.
        if (advertising == null)
        {
            var lang = await _languageService.GetLanguageByCodeAsync(null, true);
            model.Lang = lang.UniqueCode;
            model.TargetUrl = "";
            model.Published = true;
        }
        else
        {
            model = advertising.ToModel<AdvertisingModel>();
            // The "N" format writes the Guid as 32 hex digits with no hyphens; the edit path
            // converts this string back with ToGuid to find the entity.
            model.Gid = advertising.Gid.ToString("N");
            // Turns the stored LanguageId back into the language code the form works with.
            model.Lang = await _languageService.GetLanguageByIdAsync(advertising.LanguageId).GetAsync(m => m.UniqueCode);
        }
        model.LanguageList = await _storeModelFactory.PrepareLanguageListAsync();
        model.AdvertisingTypeList = await _advertisingTypeModelFactory.PrepareAdvertisingTypeListAsync();
        return model;
    }

    /// <summary>
    /// Handles both create and update depending on method, and returns a new ResultModel without
    /// setting any of its members.
    /// </summary>
    public virtual async Task<ResultModel> PostAdvertisingModelAsync(AdvertisingModel model,
        SubmitMethod method = SubmitMethod.Create)

    {
        var result = new ResultModel();
        IFormFile file = null;
        // A file is taken only when the total uploaded length is above zero, so an upload of empty
        // files is treated as no picture; only the first file is used.
        if (model.Files != null && model.Files.Sum(f => f.Length) > 0)
        {
            file = model.Files[0];
        }

        if (method == SubmitMethod.Create)
        {
            //fill entity from model
            var advertising = model.ToEntity<Advertising>();
            // Each new advertisement gets a fresh Guid, which is the key the edit path later looks
            // it up by.
            advertising.Gid = Guid.NewGuid();
            // Converts the submitted language code into the LanguageId stored on the entity.
            var language = await _languageService.GetLanguageByCodeAsync(model.Lang, false);
            advertising.LanguageId = language.Id;
            // New advertisements always start with DisplayOrder 20 and a UTC creation time,
            // whatever the model holds.
            advertising.DisplayOrder = 20;
            advertising.CreatedUtc = DateTime.UtcNow;
            if (file != null)
            {
                // The picture is stored and mapped before the entity is inserted, so PictureId is
                // already set when the insert runs.
                var pictureMapping = await _pictureMappingService.InsertAsync(advertising,
                    model.Files[0], 0, "", "");
                advertising.PictureId = pictureMapping.PictureId;
            }

            //insert the new entity
            await _advertisingService.InsertAsync(advertising);
        }
        else
        {
            //get advertising entity by gid
            var advertising = await _advertisingService.GetEntityByByGidAsync(model.Gid.ToGuid());
            // Copies the submitted values onto the loaded entity; LanguageId is then set again
            // from the language code.
            advertising = model.ToEntity(advertising);
            var language = await _languageService.GetLanguageByCodeAsync(model.Lang, false);
            advertising.LanguageId = language.Id;
            if (file != null)
            {
                // When a new picture is uploaded, any existing picture is deleted first, so the
                // advertisement never keeps two pictures.
                if (advertising.PictureId > 0)
                {
                    await _pictureService.DeleteAsync(advertising.PictureId);
                }
                var pictureMapping = await _pictureMappingService.InsertAsync(advertising,
                    model.Files[0], 0, "", "");
                advertising.PictureId = pictureMapping.PictureId;
            }

            //update the entity
            await _advertisingService.UpdateAsync(advertising);
        }
        return result;
    }

    public virtual async Task<AdvertisingListPreModel> PrepareAdvertisingListPreModelAsync(AdvertisingListPreModel preModel)
    {
        // The header list is left empty, so this pre-model defines no grid columns.
        var tableOptions = new List<TableOptionsModel>();

        preModel.HeaderData = tableOptions;

        // Provides the language and advertising-type drop-downs used on the list page.
        preModel.LanguageList = await _storeModelFactory.PrepareLanguageListAsync();
        preModel.AdvertisingTypeList = await _advertisingTypeModelFactory.PrepareAdvertisingTypeListAsync();

        return preModel;
    }

    public virtual async Task<AdvertisingPagedListModel> PrepareAdvertisingPagedListModelAsync(
        AdvertisingPagedListModel model, IPagedList<Advertising> advertisingPagedList)
    {
        //prepare grid model
        model.DataSource = await advertisingPagedList.SelectAwait(async advertising =>
        {
            // Rows expose the hyphen-free Guid rather than the numeric id, matching the key the
            // edit path expects.
            var gid = advertising.Gid.ToString("N");
            var title = advertising.Title;
            // Loads the advertising type and the language once per row to show their names, two
            // service calls for each advertisement.
            var advertisingType = await _advertisingTypeService.GetEntityByIdAsync(advertising.AdvertisingTypeId);
            var advertisingTypeName = advertisingType.AdvertisingTypeName;
            var language = await _languageService.GetLanguageByIdAsync(advertising.LanguageId);
            
            // The anonymous members take the names LanguageName, Published and DisplayOrder from
            // the expressions they copy.
            return new { gid, title, advertisingTypeName, language.LanguageName, advertising.Published, advertising.DisplayOrder };
        }).ToListAsync();

        model.LoadPagedList(advertisingPagedList);

        return model;
    }
    #endregion
}
