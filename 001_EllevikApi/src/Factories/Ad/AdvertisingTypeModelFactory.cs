/*
 * Builds and saves advertising-type models, including the SEO slug kept through IUrlRecordService,
 * a plain list model and a drop-down of all types. PostAdvertisingTypeModelAsync inserts or
 * updates the entity first and then validates and saves the slug against it, so the slug step
 * shares one path for create and edit. PrepareAdvertisingTypeListAsync supplies the type options
 * that the advertising model factory puts on its forms.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Ad;
using Ellevik.Core;
using Ellevik.Core.Domain.Ad;
using Ellevik.Services.Ad;
using Ellevik.Services.Security;
using Ellevik.Services.Seo;
using Ellevik.Api.Factories.Stores;
using Microsoft.AspNetCore.Mvc.Rendering;


namespace Ellevik.Api.Factories.Ad;


public class AdvertisingTypeModelFactory : IAdvertisingTypeModelFactory
{
    #region Fields

    private readonly IStoreContext _storeContext;
    private readonly IUrlRecordService _urlRecordService;
    private readonly IAdvertisingTypeService _advertisingTypeService;

    #endregion

    #region Ctor

    public AdvertisingTypeModelFactory(IStoreContext storeContext, IUrlRecordService urlRecordService, IAdvertisingTypeService advertisingTypeService)
    {
        _storeContext = storeContext;
        _urlRecordService = urlRecordService;
        _advertisingTypeService = advertisingTypeService;
    }

    #endregion

    #region Methods

    public virtual async Task<AdvertisingTypeModel> PrepareAdvertisingTypeModelAsync(AdvertisingTypeModel model, AdvertisingType advertisingType)
    {
        if (advertisingType == null)
        {
            // A new type gets a generated short name as its default slug.
            model.Slug = CommonHelper.GenerateShortNameByGuid();
        }
        else
        {
            model = advertisingType.ToModel<AdvertisingTypeModel>();
            // Loads the existing slug stored for this entity under language id 0.
            model.Slug = await _urlRecordService.GetSeNameAsync(advertisingType, 0, true, false);
        }
        return model;
    }

    public virtual async Task<ResultModel> PostAdvertisingTypeModelAsync(AdvertisingTypeModel model,
        SubmitMethod method = SubmitMethod.Create)

    {
        var result = new ResultModel();

        AdvertisingType advertisingType;

        // Create maps a new entity from the model, while edit loads the entity by model.Id and
        // copies the submitted values onto it.
        if (method == SubmitMethod.Create)
        {
            //fill entity from model
            advertisingType = model.ToEntity<AdvertisingType>();

            //insert the new entity
            await _advertisingTypeService.InsertAsync(advertisingType);
        }
        else
        {
            //get AdvertisingType data entity by id
            advertisingType = await _advertisingTypeService.GetEntityByIdAsync(model.Id);
            advertisingType = model.ToEntity(advertisingType);
            //update the entity
            await _advertisingTypeService.UpdateAsync(advertisingType);
        }

        // Save url
        model.Slug = await _urlRecordService.ValidateSeNameAsync(advertisingType, model.Slug, advertisingType.AdvertisingTypeName);
        // The slug is validated against the entity, the submitted slug and the type name, written
        // back to model.Slug, and then saved under language id 0, the same id
        // PrepareAdvertisingTypeModelAsync reads it with.
        await _urlRecordService.SaveSlugAsync(advertisingType, model.Slug, 0);
        return result;
    }
    //AdvertisingType清單
    public virtual async Task<IList<AdvertisingTypeListModel>> PrepareAdvertisingTypeListModelAsync(
        IList<AdvertisingType> advertisingTypeList)
    {
        // Copies only the id, name and picture size of each type; no service calls are made per
        // item.
        return await advertisingTypeList.Select(advertisingType =>
        {
            // fill in the AdvertisingType model
            return new AdvertisingTypeListModel
            {
                Id = advertisingType.Id,
                AdvertisingTypeName = advertisingType.AdvertisingTypeName,
                PictureWidth = advertisingType.PictureWidth,
                PictureHeight = advertisingType.PictureHeight
            };

        }).ToListAsync();
    }

    /// <summary>
    /// Builds drop-down options from every advertising type; an option is marked selected only when
    /// its Id equals defaultItemValue, so with the default 0 an option is selected only if a type
    /// has Id 0.
    /// </summary>
    public virtual async Task<IEnumerable<SelectListItem>> PrepareAdvertisingTypeListAsync(int? defaultItemValue = 0)
    {
        // Awaits the current store, but its result is not used here.
        await _storeContext.GetCurrentStoreAsync();

        var o = await _advertisingTypeService.GetListAsync();
        // The returned sequence is lazy and is built from the list that has already been loaded.
        return o.Select(at =>
                new SelectListItem
                {
                    Text = at.AdvertisingTypeName,
                    Value = at.Id.ToString(),
                    Selected = at.Id == defaultItemValue
                }

            );
    }
    #endregion
}
