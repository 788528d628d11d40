/*
 * Builds and saves view models for topics, which are organised into a tree through each topic's
 * ParentTopicId, where 0 marks a top-level topic. The edit model combines the topic's fields, its
 * per-language Title and Description, its SEO slug, a cascader tree of all topics for choosing a
 * parent, and the root-first id path to the current parent. Two private recursive helpers turn the
 * flat topic list into nested tree and cascader nodes. PostTopicModelAsync is the save path: it
 * takes the chosen parent from the end of that id path, inserts or updates the topic, then stores
 * its localized values and slug.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Topics;
using Ellevik.Core;
using Ellevik.Core.Domain.Topics;
using Ellevik.Services.Localization;
using Ellevik.Services.Seo;
using Ellevik.Services.Topics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories.Localization;
using Ellevik.Api.Framework;

namespace Ellevik.Api.Factories.Topics
{

    /// <summary>
    /// Represents the topic model factory implementation
    /// </summary>
    public class TopicModelFactory : ITopicModelFactory
    {
        #region Fields

        private readonly ILocalizedEntityService _localizedEntityService;
        private readonly ILocalizationService _localizationService;
        private readonly IUrlRecordService _urlRecordService;
        private readonly ITopicService _topicService;
        private readonly ILocalizedModelFactory _localizedModelFactory;

        #endregion

        #region Ctor

        public TopicModelFactory(
            IStoreContext storeContext,
            ILocalizedEntityService localizedEntityService,
            ILocalizationService localizationService,
            IUrlRecordService urlRecordService,
            ITopicService topicService,
            ILocalizedModelFactory localizedModelFactory)
        {
            _localizedEntityService = localizedEntityService;
            _localizationService = localizationService;
            _urlRecordService = urlRecordService;
            _topicService = topicService;
            _localizedModelFactory = localizedModelFactory;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Prepare topic model
        /// </summary>
        /// <param name="model">Topic model</param>
        /// <param name="topic">Topic</param>
        /// <param name="parentTopicId">The identifier of the parent topic</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task<TopicModel> PrepareTopicModelAsync(TopicModel model, Topic topic, int parentTopicId = 0)
        {
            // Stays null for a new topic, because there are no stored translations to copy into
            // the locale models.
            Func<TopicLocalizedModel, int, Task> localizedModelConfiguration = null;

            if (topic == null)
            {
                //set default values for the new model
                model.Published = true;
                // A new topic gets a default slug generated by CommonHelper, since it has no title
                // yet to derive one from.
                model.Slug = CommonHelper.GenerateShortNameByGuid(null, 8);
            }
            else
            {
                // For each language, copies the stored localized Title and Description for that
                // language id into the locale model.
                localizedModelConfiguration = async (locale, languageId) =>
                {
                    locale.Title = await _localizationService.GetLocalizedAsync(topic, entity => entity.Title, languageId, false, false);
                    locale.Description = await _localizationService.GetLocalizedAsync(topic, entity => entity.Description, languageId, false, false);
                };

                //fill in model values from the entity
                model = topic.ToModel<TopicModel>();
                model.Slug = await _urlRecordService.GetSeNameAsync(topic, 0, true, false);
                // When editing, the topic's stored parent overrides the parentTopicId argument.
                parentTopicId = topic.ParentTopicId;
            }

            model.Locales = await _localizedModelFactory.PrepareLocalizedModelsAsync(localizedModelConfiguration);
            // The list starts with a root item whose value is "0", so a topic can be moved to the
            // top level.
            model.ParentTopicList = await PrepareTopicCascaderListAsync(true);
            model.SelectParentTopic = await PrepareSelectedTopicCascader(parentTopicId);

            return model;
        }

        /// <summary>
        /// Prepare paged topic list model
        /// </summary>
        /// <param name="topicList">Topic list</param>
        /// <param name="isConfigurationPage">Whether it's the configuration topic page</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task<TopicPagedListModel> PrepareTopicPagedListModelAsync(IList<Topic> topicList, bool isConfigurationPage = false)
        {
            // The configuration page gets Description instead of Id in each row.
            if (isConfigurationPage)
            {
                return new TopicPagedListModel
                {
                    TopicList = await topicList.SelectAwait(async topic => new { topic.Title, topic.Description, topic.Published }).ToListAsync()
                };
            }

            //prepare list model
            return new TopicPagedListModel
            {
                //fill in model values from the entity
                TopicList = await topicList.SelectAwait(async topic => new { topic.Id, topic.Title, topic.Published }).ToListAsync()
            };
        }

        /// <summary>
        /// Prepare paged topic list model
        /// </summary>
        /// <param name="topicList">topic list</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task<IEnumerable<TopicTreeListModel>> PrepareTopicTreeListModelAsync(IList<Topic> topicList)
        {
            // Building starts at parent id 0, so only topics reachable from the top level are
            // included.
            return await RecursionTopicTreeListModel(topicList.ToList());
        }

        /// <summary>
        /// Prepare paged topic list model
        /// </summary>
        /// <param name="insertNonSelect">Whether to insert the root item</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task<IEnumerable<CascaderListModel>> PrepareTopicCascaderListAsync(bool insertNonSelect = false)
        {
            var topicList = (await _topicService.GetListAsync());
            var items = await RecursionTopicCascaderListModel(topicList.ToList());
            if (insertNonSelect)
            {
                // The recursive helper returns null when there are no topics at all, so an empty
                // list is created before the root item is added.
                items ??= new List<CascaderListModel>();
                items.Insert(0, new CascaderListModel { Label = await _localizationService.GetResourceAsync("common.rootCategory"), Value = "0" });
            }
            return items;
        }

        /// <summary>
        /// Prepare selected menu cascader
        /// </summary>
        /// <param name="selectedTopicId">Selected Topic Id</param>
        /// <returns>result model</returns>
        public virtual async Task<string[]> PrepareSelectedTopicCascader(int? selectedTopicId)
        {
            // A null or zero id selects the root item of the cascader list.
            if (!selectedTopicId.HasValue || selectedTopicId == 0)
                return new string[] { "0" };

            var selectedIds = new List<string>();
            var topic = await _topicService.GetEntityByIdAsync(selectedTopicId.Value);

            // An unknown id yields null rather than a path.
            if (topic == null)
                return default;

            selectedIds.Add(topic.Id.ToString());
            // All topics are loaded once, and each ancestor is then found in memory.
            var topicList = await (await _topicService.GetListAsync()).ToListAsync();

            // Walks up the parent links, inserting each ancestor at the front so the path reads
            // from root to topic. Example: topic 7 with parent 3, whose parent is 0, gives
            // ["3","7"]. The walk stops at a top-level topic or at a parent id that is not in the
            // list.
            do
            {
                if (topic.ParentTopicId == 0)
                    break;

                topic = topicList.Find(t => t.Id == topic.ParentTopicId);
                if (topic == null)
                    break;

                selectedIds.Insert(0, topic.Id.ToString());
            } while (true);

            return selectedIds.ToArray();
        }

        /// <summary>
        /// Update localized properties of topic
        /// </summary>
        /// <param name="topic">Topic</param>
        /// <param name="model">Topic model</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        protected virtual async Task UpdateLocalesAsync(Topic topic, TopicModel model)
        {
            // Writes both the Title and the Description for every language entry in the model.
            foreach (var localized in model.Locales)
            {
                await _localizedEntityService.SaveLocalizedValueAsync(topic, x => x.Title, localized.Title, localized.LanguageId);
                await _localizedEntityService.SaveLocalizedValueAsync(topic, x => x.Description, localized.Description, localized.LanguageId);
            }
        }
        /// <summary>
        /// recursive query
        /// </summary>
        /// <returns></returns>
        private async Task<IEnumerable<TopicTreeListModel>> RecursionTopicTreeListModel(List<Topic> topics, int parentTopicId = 0)
        {
            // Scans the whole list for the children of parentTopicId, then recurses for each
            // child, depth first.
            var childTopicIds = topics.FindAll(t => t.ParentTopicId == parentTopicId);
            // A node with no children gets null rather than an empty list.
            if (childTopicIds.Count == 0)
                return null;
            return await childTopicIds.SelectAwait(async topic => new TopicTreeListModel
            {
                Id = topic.Id.ToString(),
                Title = await _localizationService.GetLocalizedAsync(topic, x => x.Title),
                Published = topic.Published,
                Children = await RecursionTopicTreeListModel(topics, topic.Id)
            }).ToListAsync();
        }

        /// <summary>
        /// recursive query
        /// </summary>
        /// <returns></returns>
        private async Task<IList<CascaderListModel>> RecursionTopicCascaderListModel(List<Topic> topics, int parentTopicId = 0)
        {
            // This works the same way as the tree builder, but produces label/value nodes; a
            // leaf's Children is null.
            var childTopicIds = topics.FindAll(t => t.ParentTopicId == parentTopicId);
            if (childTopicIds.Count == 0)
                return null;
            return await childTopicIds.SelectAwait(async topic => new CascaderListModel
            {
                Label = await _localizationService.GetLocalizedAsync(topic, x => x.Title),
                Value = topic.Id.ToString(),
                Children = await RecursionTopicCascaderListModel(topics, topic.Id)
            }).ToListAsync();
        }

        /// <summary>
        /// Post topic model
        /// </summary>
        /// <param name="model">The topic model</param>
        /// <param name="method">The submit Method</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public virtual async Task<ResultModel> PostTopicModelAsync(TopicModel model, SubmitMethod method = SubmitMethod.Create)
        {
            var result = new ResultModel();
            // The cascader posts the root-first path to the chosen parent, so its last element is
            // the parent id. Example: ["3","7"] gives 7. An empty path or a non-numeric value
            // gives 0, which means top level.
            var parentTopicId = int.TryParse(model.SelectParentTopic.Length == 0 ? "0" : model.SelectParentTopic[^1], out int id) ? id : 0;
            Topic category;
            if (method == SubmitMethod.Create)
            {
                category = model.ToEntity<Topic>();
                category.ParentTopicId = parentTopicId;
                await _topicService.InsertAsync(category);
            }
            else
            {
                category = await _topicService.GetEntityByIdAsync(model.Id);
                // The stored parent is read before the model is mapped onto the entity, so the
                // fallback below can restore it.
                var storedParentTopicId = category?.ParentTopicId ?? 0;
                category = model.ToEntity<Topic, TopicModel>(category);
                // A parent that is the topic itself or one of its descendants keeps the stored parent.
                category.ParentTopicId = await CommonHelper.IsSelfOrDescendantAsync(model.Id, parentTopicId,
                    async id => (await _topicService.GetEntityByIdAsync(id))?.ParentTopicId ?? 0) ? storedParentTopicId : parentTopicId;
                await _topicService.UpdateAsync(category);
            }
            // Localized values and the slug are saved after the insert or update, for both submit
            // methods.
            await UpdateLocalesAsync(category, model);
            //search engine name
            model.Slug = await _urlRecordService.ValidateSeNameAsync(category, model.Slug, category.Title, true);
            await _urlRecordService.SaveSlugAsync(category, model.Slug, 0);

            // The result is returned exactly as it was constructed at the start of this method,
            // with no fields set.
            return result;
        }

        #endregion
    }
}
