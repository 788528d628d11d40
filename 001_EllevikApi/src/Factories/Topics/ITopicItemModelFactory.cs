using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Topics;
using Ellevik.Core.Domain.Topics;

namespace Ellevik.Api.Factories.Topics
{
    /// <summary>
    /// Represents the interface of the topic item model factory
    /// </summary>
    public interface ITopicItemModelFactory
    {
        /// <summary>
        /// Prepare the topic item model
        /// </summary>
        /// <param name="model">Topic item model</param>
        /// <param name="topicItem">Topic item</param>
        /// <returns>Topic item model</returns>
        Task<TopicItemModel> PrepareTopicItemModelAsync(TopicItemModel model, TopicItem topicItem);

        /// <summary>
        /// Post the topic item model
        /// </summary>
        /// <param name="model">Topic item model</param>
        /// <param name="method">Submit method</param>
        /// <returns>Result model</returns>
        Task<ResultModel> PostTopicItemModelAsync(TopicItemModel model, SubmitMethod method = SubmitMethod.Create);

        /// <summary>
        /// Prepare the topic item list model
        /// </summary>
        /// <param name="topicItemList">Topic item list</param>
        /// <returns>Topic item list model</returns>
        Task<IList<TopicItemListModel>> PrepareTopicItemListModelAsync(IList<TopicItem> topicItemList);
    }
}
