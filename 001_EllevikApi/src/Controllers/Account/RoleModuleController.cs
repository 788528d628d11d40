/*
 * Reads and saves the set of function modules assigned to a role, under api/account/rolemodule.
 * Both endpoints resolve the role by Guid and refuse it unless its StoreId equals CurrentStore.Id.
 * IRoleModuleModelFactory builds the tree sent to the client and also takes the submitted checked
 * nodes for saving.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Api.Factories.Account;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Account;
using Ellevik.Services.Account;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Account
{

    /// <summary>
    /// 用户角色对应功能模块API控制器
    /// </summary>
    [Route("api/account/rolemodule")]
    public class RoleModuleController : BaseAuthorizeController
    {
        private readonly IRoleService _roleService;
        private readonly IRoleModuleModelFactory _roleModuleModelFactory;
        public RoleModuleController(
            IRoleService roleService,
            IRoleModuleModelFactory roleModuleModelFactory
        )
        {
            _roleService = roleService;
            _roleModuleModelFactory = roleModuleModelFactory;
        }

        [HttpGet("{roleGid}")]
        public async Task<IActionResult> Get(string roleGid)
        {
            // A role from another store produces the same NotFound as a missing role, before any
            // tree is built.
            var role = await _roleService.GetRoleByGuidAsync(roleGid.ToGuid());
            if (role == null || role.StoreId != CurrentStore.Id)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var list = await _roleModuleModelFactory.PrepareRoleModuleTreeListModelAsync(role);
            return Json(list);
        }

        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromBody]IList<RoleModuleCheckedNodeModel> modelList)
        {
            var role = await _roleService.GetRoleByGuidAsync(gid.ToGuid());
            if (role == null || role.StoreId != CurrentStore.Id)
            {
                return Error(ResponseCode.NotFound, "信息不存在");
            }
            // The posted list of checked nodes is passed unchanged with the role to the factory,
            // which performs the save; this controller does not validate the nodes.
            await _roleModuleModelFactory.PostRoleModuleAsync(role, modelList);
            return Success();
        }
    }
}
