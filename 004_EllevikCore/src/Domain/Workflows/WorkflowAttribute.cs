using Ellevik.Core.Domain.Common;

namespace Ellevik.Core.Domain.Workflows;

/// <summary>
/// 工作流属性
/// </summary>
public partial class WorkflowAttribute : BaseEntity
{
    /// <summary>
    /// 工作流标识
    /// </summary>
    public int WorkflowId { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 是否必填
    /// </summary>
    public bool IsRequired { get; set; }

    /// <summary>
    /// 控件类型标识
    /// </summary>
    public int AttributeControlTypeId { get; set; }

    /// <summary>
    /// 控件类型
    /// </summary>
    public AttributeControlType AttributeControlType
    {
        get => (AttributeControlType)AttributeControlTypeId;
        set => AttributeControlTypeId = (int)value;
    }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
