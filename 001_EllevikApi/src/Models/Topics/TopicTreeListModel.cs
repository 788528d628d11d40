/*
 * A recursive node for a topic tree, where each node holds its children as further nodes of the
 * same type.
 */
namespace Ellevik.Api.Models.Topics;

public record TopicTreeListModel
{
    public string Id { get; set; }

    public string Title { get; set; }

    public bool Published { get; set; }

    public IEnumerable<TopicTreeListModel> Children { get; set; }
}
