namespace Ellevik.Core.Domain.Topics;

/// <summary>专题属性</summary>
public partial class TopicAttribute : BaseEntity
{
    /// <summary>名称</summary>
    public string Name { get; set; }

    /// <summary>键</summary>
    public string Key { get; set; }
}
