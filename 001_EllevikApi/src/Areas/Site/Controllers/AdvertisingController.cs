/*
 * Resolves an advertising slug to its advertising type and returns that type's prepared
 * advertising model list as JSON. The slug is first looked up as a URL record, and that record's
 * EntityId is then used as the advertising type id. If either lookup finds nothing, the request
 * ends with a BadRequest error carrying the same not-found message.
 */
using Ellevik.Api.Areas.Site.Factories;
using Ellevik.Api.Areas.Site.Models;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Services.Ad;
using Ellevik.Services.Seo;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Areas.Site.Controllers;

[Route("api/[area]/advertising")]
public class AdvertisingController : BaseSiteController
{
    #region Fields

    private readonly IAdvertisingTypeService _advertisingTypeService;
    private readonly IUrlRecordService _urlRecordService;
    private readonly IAdvertisingModelFactory _advertisingModelFactory;

    #endregion Fields

    #region Ctor

    public AdvertisingController(IAdvertisingTypeService advertisingTypeService,
        IUrlRecordService urlRecordService,
        IAdvertisingModelFactory advertisingModelFactory)
    {
        _advertisingTypeService = advertisingTypeService;
        _urlRecordService = urlRecordService;
        _advertisingModelFactory = advertisingModelFactory;
    }

    #endregion Ctor

    #region Actions

    [HttpGet("{slug}")]
    public async Task<IActionResult> Get(string slug)
    {
        var urlRecord = await _urlRecordService.GetBySlugAsync(slug);
        if (urlRecord == null)
            return Error(ResponseCode.BadRequest, "该广告信息不存在或已删除");
        // The slug record's EntityId is used directly as an advertising type id, so the slug must
        // belong to an advertising type record.
        var advertisingType = await _advertisingTypeService.GetEntityByIdAsync(urlRecord.EntityId);
        if (advertisingType == null)
            return Error(ResponseCode.BadRequest, "该广告信息不存在或已删除");
        // The list is built from the type's Id rather than from the slug, so any slug resolving to
        // the same type yields the same list.
        var advertisingModelList = await _advertisingModelFactory.PrepareAdvertisingModeListAsync(advertisingType.Id);

        return Json(advertisingModelList);
    }

    #endregion Actions
}
