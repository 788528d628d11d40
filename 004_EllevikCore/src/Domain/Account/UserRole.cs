namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 用户角色
/// </summary>
public partial class UserRole : BaseEntity
{
    /// <summary>
    /// 用户标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 角色标识
    /// </summary>
    public int RoleId { get; set; }
}
