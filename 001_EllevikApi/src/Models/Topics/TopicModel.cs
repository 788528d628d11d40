/*
 * Describes a topic with its title, description, icon, slug, publish flag and per-language
 * translations, plus data for choosing its parent topic.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Topics;

/// <summary>
/// Represents a topic model
/// </summary>
public record TopicModel : BaseEllevikEntityModel
{
    #region Properties

    public string Title { get; set; }

    public string Description { get; set; }

    public string IconName { get; set; }

    public string Slug { get; set; }

    public bool Published { get; set; }

    public IEnumerable<TopicLocalizedModel> Locales { get; set; }

    /// <summary>
    /// The chosen parent is held as an array of strings rather than as a single identifier.
    /// </summary>
    public string[] SelectParentTopic { get; set; }

    public IEnumerable<CascaderListModel> ParentTopicList { get; set; }

    #endregion
}
