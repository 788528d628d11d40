using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;

using System.Threading.Tasks;
using System.Collections.Generic;


namespace Ellevik.Api.Factories.Account
{
    /// <summary>
    /// 角色 module factory 接口
    /// </summary>
    public partial interface IRoleModuleModelFactory
    {
        /// <summary>
        /// 准备 角色 模块 Tree list 模型
        /// </summary>
        /// <param name="role">角色</param>
        /// <returns></returns>
        Task<IList<RoleModuleTreeListModel>> PrepareRoleModuleTreeListModelAsync(Role role);


        /// <summary>
        /// Saves the checked module tree nodes for a role. It pairs with
        /// PrepareRoleModuleTreeListModelAsync, which builds the tree for the same role.
        /// </summary>
        Task PostRoleModuleAsync(Role role, IList<RoleModuleCheckedNodeModel> modelList);
    }
}
