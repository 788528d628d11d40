/*
 * Adds a topic list, typed as object so any shape fits, to the base paging fields.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Topics;

public record TopicPagedListModel : BasePagedModel
{
    public object TopicList { get; set; }
}
