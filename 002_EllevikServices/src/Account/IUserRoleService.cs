using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Account;

namespace Ellevik.Services.Account;

/// <summary>
/// 用户角色服务接口
/// </summary>
public partial interface IUserRoleService
{
    /// <summary>
    /// 获取用户的角色关系列表
    /// </summary>
    /// <param name="userinfoId">用户Id</param>
    Task<IList<UserRole>> GetListAsync(int userinfoId);

    /// <summary>
    /// 设置用户的角色（不在列表中的角色关系删除，新的角色关系添加）
    /// </summary>
    /// <param name="userinfoId">用户Id</param>
    /// <param name="roles">角色列表</param>
    Task SetUserRoleAsync(int userinfoId, IList<Role> roles);
}
