using Ellevik.Api.Framework.Models;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Workflows;

/// <summary>
/// 审批主体模型
/// </summary>
public record WorkflowApprovalModel : BaseEllevikEntityModel
{
    /// <summary>
    /// 流程模块gid
    /// </summary>
    public string Gid { get; set; } 
        
    /// <summary>
    /// 流程模块Id
    /// </summary>
    public int? WorkflowId { get; set; }
        
    /// <summary>
    /// 流程模块名称
    /// </summary>
    public string WorkflowName { get; set; }
        
    /// <summary>
    /// 实体Id
    /// </summary>
    public int EntityId { get; set; }
        
    /// <summary>
    /// 币种Id
    /// </summary>
    public int? CurrencyId { get; set; }
        
    /// <summary>
    /// 申请金额
    /// </summary>
    public decimal? Money { get; set; }
        
    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; }
        
    /// <summary>
    /// 详情
    /// </summary>
    public string Description { get; set; }
        
    /// <summary>
    /// 附加配置
    /// </summary>
    public string WorkflowAttributeHtml { get; set; }

    /// <summary>
    /// 币种列表
    /// </summary>
    public IEnumerable<SelectListItem> CurrencyList { get; set; }

    /// <summary>
    /// 属性值列表
    /// </summary>
    public Dictionary<string, string> AttributeValues { get; set; }

    /// <summary>
    /// Only the attribute values are set up here; the other properties keep their defaults, so
    /// strings and nullable ids start null and EntityId starts at 0.
    /// </summary>
    public WorkflowApprovalModel()
    {
        // Starts as an empty dictionary so a new model can take attribute values without a null
        // check; the public setter can still replace it with null.
        AttributeValues = new Dictionary<string, string>();
    }
}
