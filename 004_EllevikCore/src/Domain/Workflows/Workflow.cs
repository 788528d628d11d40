namespace Ellevik.Core.Domain.Workflows;

/// <summary>
/// 工作流
/// </summary>
public partial class Workflow : BaseEntity
{
    /// <summary>
    /// 标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 是否系统工作流
    /// </summary>
    public bool SystemWorkflow { get; set; }

    /// <summary>
    /// 是否发布
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// 是否已删除
    /// </summary>
    public bool Delete { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
