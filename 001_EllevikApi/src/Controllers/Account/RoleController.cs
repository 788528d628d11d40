/*
 * Serves the role detail, create, edit, delete and paged list endpoints under api/account/role,
 * with every lookup confined to CurrentStore.Id. Roles are addressed by their Guid, converted from
 * the route string with ToGuid. IRoleService loads and persists roles, and IRoleModelFactory
 * builds the JSON models for the detail and list endpoints. The role with Id 1 is shielded from
 * edits and deletion, and role names stay unique within a store.
 */
using System.Threading.Tasks;
using Ellevik.Api.Factories.Account;
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Infrastructure.Mapper;
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Account
{

    /// <summary>
    ///用户角色API控制器
    /// </summary>
    [Route("api/account/role")]
    public class RoleController : BaseAuthorizeController
    {
        private readonly IRoleService _roleService;
        private readonly IRoleModelFactory _roleModelFactory;
        public RoleController(
            IRoleService roleService,
            IRoleModelFactory roleModelFactory
        )
        {
            _roleService = roleService;
            _roleModelFactory = roleModelFactory;
        }

        /// <summary>
        /// 获取用户角色详情
        /// </summary>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid)
        {
            // A role owned by another store is set to null, so the check below treats it exactly
            // like one that was not found.
            var role = await _roleService.GetRoleByGuidAsync(gid.ToGuid());
            if (role != null && role.StoreId != CurrentStore.Id)
            {
                role = null;
            }
            // For the segment "create" in any case no role is needed and the factory receives
            // null; any other unknown gid returns NotFound.
            if (role == null && gid.ToLower().Equals("create") == false)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            var model = await _roleModelFactory.PrepareRoleModelAsync(new RoleModel(), role);
            return Json(model);
        }


        /// <summary>
        /// 新增
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody]RoleModel model)
        {
            if (string.IsNullOrWhiteSpace(model.RoleName))
            {
                return Error(ResponseCode.NotFound, "用户角色名称不能为空");
            }

            // Duplicate names are checked only among the current store's roles.
            if (await _roleService.GetRoleByNameAsync(CurrentStore.Id, model.RoleName) != null)
            {
                return Error(ResponseCode.NotFound, "该角色名称已存在");
            }

            // Gid, StoreId and DisplayOrder are set after mapping, overwriting anything the body
            // supplied; new roles always get display order 20.
            var role = model.ToEntity<Role>();
            role.Gid = System.Guid.NewGuid();
            role.StoreId = CurrentStore.Id;
            role.DisplayOrder = 20;
            await _roleService.InsertRoleAsync(role);
            return Success();
        }

        /// <summary>
        /// 编辑
        /// </summary>
        [HttpPut("{guid}")]
        public async Task<IActionResult> Put(string guid, [FromBody]RoleModel model)
        {
            var role = await _roleService.GetRoleByGuidAsync(guid.ToGuid());
            if (role == null || role.StoreId != CurrentStore.Id)
            {
                return Error(ResponseCode.NotFound, "该用户角色信息不存在");
            }

            // Checked after the store match, so a request naming role Id 1 is stopped before the
            // name check or any mapping takes place.
            if (role.Id == 1)
            {
                return Error(ResponseCode.NotFound, "不能修改管理员权限");
            }

            // Finding this same role by name is allowed, so an unchanged name passes; a match on
            // another role's Id is rejected.
            var role2 = await _roleService.GetRoleByNameAsync(CurrentStore.Id, model.RoleName);
            if (role2 != null && role2.Id != role.Id)
            {
                return Error(ResponseCode.NotFound, "该角色名称已存在");
            }

            // Posted values are mapped onto the loaded role, and UpdateRoleAsync receives that
            // same instance.
            role = model.ToEntity(role);
            await _roleService.UpdateRoleAsync(role);
            return Success();
        }

        /// <summary>
        /// 删除
        /// </summary>
        [HttpDelete("{guid}")]
        public async Task<IActionResult> Delete(string guid)
        {
            var role = await _roleService.GetRoleByGuidAsync(guid.ToGuid());
            if (role == null || role.StoreId != CurrentStore.Id)
            {
                return Error(ResponseCode.NotFound, "该用户角色信息不存在");
            }
            // The Id 1 role cannot be deleted, just as it cannot be edited.
            if (role.Id == 1)
            {
                return Error(ResponseCode.NotFound, "管理员不能删除");
            }
            await _roleService.DeleteRoleAsync(role);
            return Success();
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "", int page = 1, int pageSize = 0)
        {
            var model = new RolePagedListModel() { Page = page, PageSize = pageSize };
            // Unlike the module controller's list, this passes the caller's searchText, and the
            // model's PageIndex and PageSize are derived from page and pageSize.
            var pagedList = await _roleService.GetPagedListAsync(CurrentStore.Id, searchText, model.PageIndex, model.PageSize);

            model = await _roleModelFactory.PrepareRolePagedListModelAsync(model, pagedList);
            return Json(model);
        }
    }
}
