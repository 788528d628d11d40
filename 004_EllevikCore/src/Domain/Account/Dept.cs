using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 部门
/// </summary>
public partial class Dept : BaseEntity, ILocalizedEntity
{
    /// <summary>
    /// 部门名称
    /// </summary>
    public string DeptName { get; set; }

    /// <summary>
    /// 上级部门标识
    /// </summary>
    public int ParentDeptId { get; set; }

    /// <summary>
    /// 显示顺序
    /// </summary>
    public int DisplayOrder { get; set; }
}
