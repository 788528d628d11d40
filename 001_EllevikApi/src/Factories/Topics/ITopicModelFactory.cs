using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Topics;
using Ellevik.Core.Domain.Topics;

namespace Ellevik.Api.Factories.Topics
{
    /// <summary>
    /// Represents the interface of the topic model factory
    /// </summary>
    public interface ITopicModelFactory
    {
        /// <summary>
        /// Prepare the topic model
        /// </summary>
        /// <param name="model">Topic model</param>
        /// <param name="topic">Topic</param>
        /// <param name="parentTopicId">Parent topic identifier</param>
        /// <returns>Topic model</returns>
        Task<TopicModel> PrepareTopicModelAsync(TopicModel model, Topic topic, int parentTopicId = 0);

        /// <summary>
        /// Post the topic model
        /// </summary>
        /// <param name="model">Topic model</param>
        /// <param name="method">Submit method</param>
        /// <returns>Result model</returns>
        Task<ResultModel> PostTopicModelAsync(TopicModel model, SubmitMethod method = SubmitMethod.Create);

        /// <summary>
        /// Prepare the topic paged list model
        /// </summary>
        /// <param name="topicList">Topic list</param>
        /// <param name="isConfigurationPage">Whether is configuration page</param>
        /// <returns>Topic paged list model</returns>
        Task<TopicPagedListModel> PrepareTopicPagedListModelAsync(IList<Topic> topicList, bool isConfigurationPage = false);

        /// <summary>
        /// Prepare collection of topic tree list model
        /// </summary>
        /// <param name="topicList">Topic list</param>
        /// <returns>Collection of topic tree list model</returns>
        Task<IEnumerable<TopicTreeListModel>> PrepareTopicTreeListModelAsync(IList<Topic> topicList);

        /// <summary>
        /// Prepare the collection of topic cascade model
        /// </summary>
        /// <param name="insertNonSelect">Whether to insert non select</param>
        /// <returns>Collection of topic cascader list model</returns>
        Task<IEnumerable<CascaderListModel>> PrepareTopicCascaderListAsync(bool insertNonSelect = false);
    }
}
