namespace Ellevik.Core.Domain.Workflows;

/// <summary>
/// 工作流属性值
/// </summary>
public partial class WorkflowAttributeValue : BaseEntity
{
    /// <summary>
    /// 属性标识
    /// </summary>
    public int AttributeId { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 是否默认选中
    /// </summary>
    public bool IsPreSelected { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
