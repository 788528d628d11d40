using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Security;

namespace Ellevik.Services.Security;

/// <summary>
/// 权限服务接口
/// </summary>
public partial interface IPermissionService
{
    /// <summary>
    /// 验证授权
    /// </summary>
    /// <param name="moduleSystemName">模块系统名称</param>
    /// <param name="permissionType">权限类型</param>
    Task<bool> AuthorizeAsync(string moduleSystemName, PermissionType permissionType = PermissionType.Read);

    /// <summary>
    /// 获取模块权限列表
    /// </summary>
    /// <param name="userinfo">业务员接口</param>
    Task<IList<UserPermission>> GetUserPermissionListAsync(Userinfo userinfo);
}
