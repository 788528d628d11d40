/*
 * Fills a front-site topic model with localized text in the site working language, plus the
 * topic's list of items. Items are loaded by topic id. Each item is mapped to a TopicItemModel
 * with a localized title, subtitle and description, its icon and target URL, and an optional
 * picture URL.
 */
using Ellevik.Api.Areas.Site.Models;
using Ellevik.Core;
using Ellevik.Core.Domain.Topics;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;
using Ellevik.Services.Topics;

namespace Ellevik.Api.Areas.Site.Factories;

public class TopicModelFactory : ITopicModelFactory
{
    #region Fields

    private readonly IWorkContext _workContext;
    private readonly ILocalizationService _localizationService;
    private readonly ITopicItemService _topicItemService;
    private readonly IPictureService _pictureService;

    #endregion Fields

    #region Ctor

    public TopicModelFactory(IWorkContext workContext,
        ILocalizationService localizationService,
        ITopicItemService topicItemService,
        IPictureService pictureService)
    {
        _workContext = workContext;
        _localizationService = localizationService;
        _topicItemService = topicItemService;
        _pictureService = pictureService;
    }

    #endregion Ctor

    #region Methods

    public virtual async Task<TopicModel> PrepareTopicModelAsync(TopicModel model, Topic topic)
    {
        // One language lookup serves the topic fields and every item's localized fields.
        var currentLanguage = await _workContext.GetSiteWorkingLanguageAsync();


        model.Title = await _localizationService.GetLocalizedAsync(topic, x => x.Title, currentLanguage.Id);
        model.Description = await _localizationService.GetLocalizedAsync(topic, x => x.Description, currentLanguage.Id);
        model.IconName = topic.IconName;
        // MetaTitle repeats the localized title, and meta keywords and description are empty
        // strings.
        model.MetaTitle = await _localizationService.GetLocalizedAsync(topic, x => x.Title, currentLanguage.Id);
        model.MetaKeywords = "";
        model.MetaDescription = "";
        // Items keep the order in which GetListAsync returns them for this topic id.
        var topicItems = await _topicItemService.GetListAsync(topic.Id);
        model.Items = await topicItems.SelectAwait(async topicItem =>
        {
            // A missing picture is allowed: when this lookup returns null, the item's PictureUrl
            // is null instead of a size-1000 URL.
            var picture = await _pictureService.GetPictureByIdAsync(topicItem.PictureId);
            return new TopicItemModel()
            {
                Title = await _localizationService.GetLocalizedAsync(topicItem, x => x.Title, currentLanguage.Id),
                Subtitle = await _localizationService.GetLocalizedAsync(topicItem, x => x.Subtitle, currentLanguage.Id),
                Description = await _localizationService.GetLocalizedAsync(topicItem, x => x.Description, currentLanguage.Id),
                IconName = topicItem.IconName,
                TargetUrl = topicItem.TargetUrl,
                PictureUrl = picture != null ? (await _pictureService.GetPictureUrlAsync(picture, 1000, true)).Item1 : null
            };
        }).ToListAsync();
        return model;
    }

    #endregion Methods
}
