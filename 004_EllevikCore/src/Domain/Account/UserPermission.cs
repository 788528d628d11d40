namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 用户模块权限
/// </summary>
public partial class UserPermission
{
    /// <summary>
    /// 模块系统名称
    /// </summary>
    public string ModuleSystemName { get; set; }

    /// <summary>
    /// 是否可读
    /// </summary>
    public bool Read { get; set; }
}
