/*
 * Builds and saves topic item models for editing and listing. For editing, it copies a stored
 * topic item and its title, subtitle and description in each language into a model. On submit, it
 * writes the model back as a new or existing entity, with an optional uploaded picture. For
 * listing, it turns a list of items into rows that carry picture URLs. PostTopicItemModelAsync
 * calls UpdateLocalesAsync only after the insert or update, so localized values are saved against
 * the entity that was just stored.
 */
using Microsoft.AspNetCore.Http;
using Ellevik.Api.Factories.Localization;
using Ellevik.Api.Factories.Products;
using Ellevik.Api.Factories.Topics;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Products;
using Ellevik.Api.Models.Topics;
using Ellevik.Core;
using Ellevik.Core.Domain.Localization;
using Ellevik.Core.Domain.Media;
using Ellevik.Core.Domain.Topics;
using Ellevik.Services.Localization;
using Ellevik.Services.Media;
using Ellevik.Services.Products;
using Ellevik.Services.Topics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Topics
{
    public class TopicItemModelFactory : ITopicItemModelFactory
    {
        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly ILocalizationService _localizationService;
        private readonly ITopicItemService _topicItemService;
        private readonly IPictureService _pictureService;
        private readonly IPictureMappingService _pictureMappingService;
        private readonly ILocalizedModelFactory _localizedModelFactory;

        public TopicItemModelFactory(ILocalizedEntityService localizedEntityService,
            ILocalizationService localizationService,
            ITopicItemService topicItemService,
            IPictureService pictureService,
            IPictureMappingService pictureMappingService,
            ILocalizedModelFactory localizedModelFactory)
        {
            _localizedEntityService = localizedEntityService;
            _localizationService = localizationService;
            _topicItemService = topicItemService;
            _pictureService = pictureService;
            _pictureMappingService = pictureMappingService;
            _localizedModelFactory = localizedModelFactory;
        }

        //绑定数据
        public virtual async Task<TopicItemModel> PrepareTopicItemModelAsync(TopicItemModel model, TopicItem topicItem)
        {
            if (topicItem != null)
            {
                // The localized model factory is handed this delegate. It fills one locale model
                // for a given language id, reading the title, subtitle and description stored for
                // this topic item in that language.
                Func<TopicItemLocalizedModel, int, Task> localizedEntity = async (locale, languageId) =>
                 {
                     locale.Title = await _localizationService.GetLocalizedAsync(topicItem, entity => entity.Title, languageId, false, false);
                     locale.Subtitle = await _localizationService.GetLocalizedAsync(topicItem, entity => entity.Subtitle, languageId, false, false);
                     locale.Description = await _localizationService.GetLocalizedAsync(topicItem, entity => entity.Description, languageId, false, false);
                 };

                // In the edit case the incoming model is replaced, not filled, so any values the
                // caller set on it are lost. Only the null case keeps the caller's model and gives
                // it fresh locale entries.
                model = topicItem.ToModel<TopicItemModel>();
                //多语言
                model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedEntity);
            }
            else
            {
                //多语言
                model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync<TopicItemLocalizedModel>();
            }

            return model;
        }

        //提交数据
        public virtual async Task<ResultModel> PostTopicItemModelAsync(TopicItemModel model, SubmitMethod method = SubmitMethod.Create)
        {
            var result = new ResultModel();
            //图片
            IFormFile file = model.Files == null || model.Files.Sum(f => f.Length) <= 0 ? null : model.Files[0];
            TopicItem topicItem;
            if (method == SubmitMethod.Create)
            {
                topicItem = model.ToEntity<TopicItem>();

                if (file != null)
                {
                    // The picture mapping is created first so that its PictureId is already set on
                    // the entity when the entity is inserted.
                    var pictureMapping = await _pictureMappingService.InsertAsync(topicItem, model.Files[0], 0);
                    topicItem.PictureId = pictureMapping.PictureId;
                }

                await _topicItemService.InsertAsync(topicItem);
            }
            else
            {
                // Loads the stored item, then copies the model's fields onto that same instance.
                // The update then writes the existing record instead of a new one.
                topicItem = await _topicItemService.GetEntityByIdAsync(model.Id);
                topicItem = model.ToEntity(topicItem);


                if (file != null)
                {
                    //删除原来
                    if (topicItem.PictureId > 0)
                        await _pictureService.DeleteAsync(topicItem.PictureId);

                    var pictureMapping = await _pictureMappingService.InsertAsync(topicItem, model.Files[0], 0);
                    topicItem.PictureId = pictureMapping.PictureId;
                }
                await _topicItemService.UpdateAsync(topicItem);
            }

            //多语言
            await UpdateLocalesAsync(topicItem, model);

            // No step sets anything on the result, so callers always get a newly constructed
            // ResultModel.
            return result;
        }

        /// <summary>
        /// Produces one row per item, in input order. Each row needs two picture service calls: a
        /// lookup by PictureId, then a URL request with 1000 as the size argument.
        /// </summary>
        public virtual async Task<IList<TopicItemListModel>> PrepareTopicItemListModelAsync(IList<TopicItem> topicItemList)
        {
            return await topicItemList.SelectAwait(async topicItem =>
            {
                //获取图片
                var picture = await _pictureService.GetPictureByIdAsync(topicItem.PictureId);

                return new TopicItemListModel
                {
                    Id = topicItem.Id,
                    Title = topicItem.Title,
                    Description = topicItem.Description,
                    PictureUrl = (await _pictureService.GetPictureUrlAsync(picture, 1000)).Url
                };
            }).ToListAsync();
        }

        /// <summary>
        /// Saves title, subtitle and description for every locale entry in the model. An empty
        /// Locales list saves nothing.
        /// </summary>
        protected virtual async Task UpdateLocalesAsync(TopicItem topicItem, TopicItemModel model)
        {
            foreach (var localized in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(topicItem,
                    x => x.Title,
                    localized.Title,
                    localized.LanguageId);

                await _localizedEntityService.SaveLocalizedValueAsync(topicItem,
                    x => x.Subtitle,
                    localized.Subtitle,
                    localized.LanguageId);

                await _localizedEntityService.SaveLocalizedValueAsync(topicItem,
                   x => x.Description,
                   localized.Description,
                   localized.LanguageId);
            }
        }
    }
}
