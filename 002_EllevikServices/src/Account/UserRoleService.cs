/*
 * Keeps a user's roles as UserRole rows, each pairing a user identifier with a role identifier.
 * SetUserRoleAsync reads the current rows through GetListAsync and changes only the rows that
 * differ from the wanted role list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Account;
using Ellevik.Data;

namespace Ellevik.Services.Account;

/// <summary>
/// 用户角色服务
/// </summary>
public partial class UserRoleService : IUserRoleService
{
    #region Fields

    private readonly IRepository<UserRole> _userRoleRepository;

    #endregion

    #region Ctor

    public UserRoleService(IRepository<UserRole> userRoleRepository)
    {
        _userRoleRepository = userRoleRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// 获取用户的角色关系列表（按Id）
    /// </summary>
    public virtual async Task<IList<UserRole>> GetListAsync(int userinfoId)
    {
        return await _userRoleRepository.Table.Where(ur => ur.UserinfoId == userinfoId).OrderBy(ur => ur.Id).ToListAsync();
    }

    /// <summary>
    /// 设置用户的角色
    /// </summary>
    public virtual async Task SetUserRoleAsync(int userinfoId, IList<Role> roles)
    {
        // Distinct stops a role listed twice from being inserted twice.
        var roleIds = roles.Select(r => r.Id).Distinct().ToList();
        var userRoles = await GetListAsync(userinfoId);

        // With rows for roles 1 and 2 and wanted roles 2 and 3, the row for 1 is deleted, the row
        // for 2 stays and a row for 3 is inserted; an empty role list deletes every row.
        await _userRoleRepository.DeleteAsync(userRoles.Where(ur => !roleIds.Contains(ur.RoleId)).ToList());
        await _userRoleRepository.InsertAsync(roleIds.Where(roleId => userRoles.All(ur => ur.RoleId != roleId))
            .Select(roleId => new UserRole { UserinfoId = userinfoId, RoleId = roleId }).ToList());
    }

    #endregion
}
