using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Account;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Ellevik.Api.Factories.Account
{
    /// <summary>
    /// 角色 model factory
    /// </summary>
    public partial interface IRoleModelFactory
    {
        /// <summary>
        /// 准备 角色 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="role">角色</param>
        /// <returns></returns>
        Task<RoleModel> PrepareRoleModelAsync(RoleModel model, Role role);

        /// <summary>
        /// 准备 角色 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="rolePagedList">角色分页列表</param>
        /// <returns></returns>
        Task<RolePagedListModel> PrepareRolePagedListModelAsync(RolePagedListModel model, IPagedList<Role> rolePagedList);

        /// <summary>
        /// 准备 角色 列表
        /// </summary>
        /// <param name="items">items</param>
        /// <param name="defaultItemValue">默认项Value</param>
        /// <returns></returns>
        Task PrepareRoleListAsync(IList<SelectListItem> items, int? defaultItemValue = 0);

        /// <summary>
        /// 准备 选择的 角色 列表
        /// </summary>
        /// <param name="items"></param>
        /// <param name="userinfoId">用户信息Id</param>
        /// <returns></returns>
        Task PrepareSelectRoleListAsync(IList<SelectListItem> items, int userinfoId);

        /// <summary>
        /// 准备 用户 菜单 模型
        /// </summary>
        /// <param name="userPermissions">用户权限</param>
        /// <returns></returns>
        Task<IList<UserMenuModel>> PrepareUserMenuModelAsync(IList<UserPermission> userPermissions);
    }
}
