namespace Ellevik.Core.Domain.Topics;

/// <summary>专题属性值</summary>
public partial class TopicAttributeValue : BaseEntity
{
    /// <summary>属性Id</summary>
    public int AttributeId { get; set; }

    /// <summary>值</summary>
    public string Name { get; set; }
}
