namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 角色模块权限
/// </summary>
public partial class RoleModule : BaseEntity
{
    /// <summary>
    /// 角色标识
    /// </summary>
    public int RoleId { get; set; }

    /// <summary>
    /// 模块标识
    /// </summary>
    public int ModuleId { get; set; }

    /// <summary>
    /// 权限位（读 1、增 2、改 4、删 8、列表 16）
    /// </summary>
    public int RoleValue { get; set; }
}
