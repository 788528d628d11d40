using Ellevik.Api.Areas.Site.Models;
using Ellevik.Core.Domain.Topics;

namespace Ellevik.Api.Areas.Site.Factories;

/// <summary>
/// Fills a caller-created TopicModel. The site controller passes only published topics.
/// </summary>
public interface ITopicModelFactory
{
    /// <summary>
    /// 准备栏目页表单模型
    /// </summary>
    /// <param name="model"></param>
    /// <param name="topic"></param>
    /// <returns></returns>
    Task<TopicModel> PrepareTopicModelAsync(TopicModel model, Topic topic);
}
