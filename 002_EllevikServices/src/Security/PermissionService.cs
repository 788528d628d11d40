/*
 * Decides module access for the current user. It finds the module by system name, combines the
 * values of every role the user holds with bitwise OR, and tests the requested bits. The list
 * method applies the same combination to every module but reports read access only. User Id 1
 * skips the role lookup in both methods.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Security;
using Ellevik.Data;

namespace Ellevik.Services.Security;

/// <summary>
/// 权限服务：用户各角色的模块权限位（读 1、增 2、改 4、删 8、列表 16）按位或；用户 1 拥有全部权限
/// </summary>
public partial class PermissionService : IPermissionService
{
    #region Fields

    private readonly IRepository<Module> _moduleRepository;
    private readonly IRepository<RoleModule> _roleModuleRepository;
    private readonly IRepository<UserRole> _userRoleRepository;
    private readonly IWorkContext _workContext;

    #endregion

    #region Ctor

    public PermissionService(IRepository<Module> moduleRepository,
        IRepository<RoleModule> roleModuleRepository,
        IRepository<UserRole> userRoleRepository,
        IWorkContext workContext)
    {
        _moduleRepository = moduleRepository;
        _roleModuleRepository = roleModuleRepository;
        _userRoleRepository = userRoleRepository;
        _workContext = workContext;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// 用户各角色的模块权限（模块Id → 按位或的权限值）
    /// </summary>
    protected virtual async Task<Dictionary<int, int>> GetRoleValuesAsync(int userinfoId)
    {
        // The Any subquery limits role modules to roles linked to this user, so the filtering
        // happens inside a single database query.
        var roleModules = await _roleModuleRepository.Table
            .Where(rm => _userRoleRepository.Table.Any(ur => ur.UserinfoId == userinfoId && ur.RoleId == rm.RoleId))
            .ToListAsync();

        // Example: one role gives module 3 the value 17 (read and list) and another gives it 2
        // (add), so module 3 maps to 19.
        return roleModules.GroupBy(rm => rm.ModuleId)
            .ToDictionary(g => g.Key, g => g.Aggregate(0, (value, rm) => value | rm.RoleValue));
    }

    #endregion

    #region Methods

    /// <summary>
    /// 当前用户对模块是否有指定权限
    /// </summary>
    public virtual async Task<bool> AuthorizeAsync(string moduleSystemName, PermissionType permissionType = PermissionType.Read)
    {
        var userinfo = await _workContext.GetCurrentUserinfoAsync();
        if (userinfo == null || string.IsNullOrEmpty(moduleSystemName))
            return false;

        if (userinfo.Id == 1)
            return true;

        var module = await _moduleRepository.Table.FirstOrDefaultAsync(m => m.ModuleSystemName == moduleSystemName);
        if (module == null)
            return false;

        // Every bit of permissionType must be set. With 19, a request for 4 (edit) gives 19 & 4 =
        // 0 and is refused, and a module missing from the map is refused too.
        return (await GetRoleValuesAsync(userinfo.Id)).TryGetValue(module.Id, out var roleValue)
            && (roleValue & (int)permissionType) == (int)permissionType;
    }

    /// <summary>
    /// 用户的模块权限列表（每个模块一项，Read 为是否可读）
    /// </summary>
    public virtual async Task<IList<UserPermission>> GetUserPermissionListAsync(Userinfo userinfo)
    {
        var modules = await _moduleRepository.Table.OrderBy(m => m.DisplayOrder).ThenBy(m => m.Id).ToListAsync();
        // A null map marks user 1, for whom every module is reported readable.
        var roleValues = userinfo.Id == 1 ? null : await GetRoleValuesAsync(userinfo.Id);

        return modules.Select(m => new UserPermission
        {
            ModuleSystemName = m.ModuleSystemName,
            Read = roleValues == null || (roleValues.TryGetValue(m.Id, out var roleValue) && (roleValue & (int)PermissionType.Read) > 0)
        }).ToList();
    }

    #endregion
}
