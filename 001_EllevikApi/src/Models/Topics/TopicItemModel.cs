using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Http;

namespace Ellevik.Api.Models.Topics;

/// <summary>
/// Represents a topic item model
/// </summary>
public record TopicItemModel : BaseEllevikEntityModel
{
    #region Properties

    /// <summary>
    /// Plain int id of the owning topic.
    /// </summary>
    public int TopicId { get; set; }

    public string Title { get; set; }

    public string Subtitle { get; set; }

    public string Description { get; set; }

    public string IconName { get; set; }

    public string TargetUrl { get; set; }

    //It's require can bind to form input
    public List<IFormFile> Files { get; set; }

    /// <summary>
    /// One entry per language, mirroring Title, Subtitle and Description of the item.
    /// </summary>
    public IEnumerable<TopicItemLocalizedModel> Locales { get; set; }

    #endregion
}
