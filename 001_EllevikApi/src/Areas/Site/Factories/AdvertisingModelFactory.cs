/*
 * Builds the advertisement models for one advertising type. It asks the advertising service for
 * ads in the current site language and, if none come back, retries once with the language whose id
 * is 1. Each ad is then mapped to a model whose picture URL comes from the picture service.
 */
using Ellevik.Api.Areas.Site.Models;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Domain.Media;
using Ellevik.Services.Ad;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;

namespace Ellevik.Api.Areas.Site.Factories;

/// <summary>
/// Represents the advertising model factory implementation
/// </summary>
public class AdvertisingModelFactory : IAdvertisingModelFactory
{
    #region Fields

    protected readonly IWorkContext _workContext;
    protected readonly ILanguageService _languageService;
    protected readonly IAdvertisingService _advertisingService;
    protected readonly IPictureService _pictureService;

    #endregion Fields

    #region Ctor

    public AdvertisingModelFactory(
        IWorkContext workContext,
        ILanguageService languageService,
        IAdvertisingService advertisingService,
        IPictureService pictureService)
    {
        _workContext = workContext;
        _languageService = languageService;
        _advertisingService = advertisingService;
        _pictureService = pictureService;
    }

    #endregion Ctor

    #region Methods

    public virtual async Task<IList<AdvertisingModel>> PrepareAdvertisingModeListAsync(int advertisingTypeId)
    {
        var workingLanguage = await _workContext.GetSiteWorkingLanguageAsync();

        var pagedList = await _advertisingService.GetPagedListAsync(workingLanguage.Id, advertisingTypeId);

        // The fallback runs only when the first query returns null or no items. The second result
        // is used as it is, even if it is also empty.
        if (pagedList == null || pagedList.Count == 0)
        {
            workingLanguage = await _languageService.GetLanguageByIdAsync(1);

            pagedList = await _advertisingService.GetPagedListAsync(workingLanguage.Id, advertisingTypeId);
        }

        return await pagedList.SelectAwait(async (advertising) =>
        {
            // Pictures are loaded one ad at a time. A missing picture leaves PictureUrl null
            // rather than failing, and an existing one is fetched with a target size of 2240.
            var picture = await _pictureService.GetPictureByIdAsync(advertising.PictureId);
            //绑定信息到model层
            return new AdvertisingModel()
            {
                Title = advertising.Title,
                Description = advertising.Description,
                TargetUrl = advertising.TargetUrl,
                PictureUrl = picture != null ? (await _pictureService.GetPictureUrlAsync(picture,targetSize:2240)).Url : null
            };
        }).ToListAsync();
    }
    #endregion Methods
}
