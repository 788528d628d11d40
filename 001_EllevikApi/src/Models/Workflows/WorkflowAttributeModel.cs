using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Workflows;

/// <summary>
/// 属性数据模型
/// </summary>
public record WorkflowAttributeModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 流程Id
    /// </summary>
    public int WorkflowId { get; set; }

    /// <summary>
    /// 属性名称
    /// </summary>
    public string Name { get; set; }
        
    /// <summary>
    /// 是否必填
    /// </summary>
    public bool IsRequired { get; set; }
        
    /// <summary>
    /// 控件类型Id
    /// </summary>
    public int? AttributeControlTypeId { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
        
    /// <summary>
    /// 控件类型列表
    /// </summary>
    public Dictionary<string, int> AttributeControlTypeList { get; set; }

    /// <summary>
    /// 属性值列表
    /// </summary>
    public object WorkflowAttributeValueList { get; set; }
        
}
