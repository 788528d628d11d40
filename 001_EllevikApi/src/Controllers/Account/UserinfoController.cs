/*
 * Exposes user detail, create, edit, delete and paged list endpoints under api/account/userinfo,
 * each confined to CurrentStore.Id. Besides the user row, a create also stores a password through
 * IUserinfoPasswordService and role assignments through IUserRoleService. Roles come from
 * SelectRoleList, whose Value entries IRoleService.TransferRoleByGuids turns into roles.
 * IUserinfoModelFactory builds the JSON for the detail, list-pre and list endpoints.
 */
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Factories.Account;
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
    /// 用户信息API控制器
    /// </summary>
    [Route("api/account/userinfo")]
    public class UserinfoController : BaseAuthorizeController
    {
        private readonly IUserinfoService _userinfoService;
        private readonly IUserinfoPasswordService _userinfoPasswordService;
        private readonly IUserRoleService _userRoleService;
        private readonly IRoleService _roleService;
        private readonly IUserinfoModelFactory _userinfoModelFactory;
        public UserinfoController(
            IUserinfoService userinfoService,
            IUserinfoPasswordService userinfoPasswordService,
            IUserRoleService userRoleService,
            IRoleService roleService,
            IUserinfoModelFactory userinfoModelFactory)
        {
            _userinfoService = userinfoService;
            _userinfoPasswordService = userinfoPasswordService;
            _userRoleService = userRoleService;
            _roleService = roleService;
            _userinfoModelFactory = userinfoModelFactory;
        }

        /// <summary>
        /// 获取用户信息详情
        /// </summary>
        [HttpGet("{gid}")]
        public async Task<IActionResult> Get(string gid)
        {
            var userinfo = await _userinfoService.GetUserinfoByGuidAsync(gid.ToGuid());
            // A user from another store is set to null. Unlike the other detail endpoints, there
            // is no NotFound here: a missing user always reaches the factory as null.
            if (userinfo != null && userinfo.StoreId != CurrentStore.Id)
            {
                userinfo = null;
            }
            var model = await _userinfoModelFactory.PrepareUserinfoModelAsync(new UserinfoModel(), userinfo);
            return Json(model);
        }

        /// <summary>
        /// 新增
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody]UserinfoModel model)
        {
            // Only the username is validated; whitespace-only values count as empty.
            if (string.IsNullOrWhiteSpace(model.Username))
            {
                return Error(ResponseCode.NotFound, "用户名不能为空");
            }
            // These fields are set after mapping, so the body cannot choose the store, Gid, flags
            // or timestamps; both UTC times come from separate clock reads.
            var userinfo = model.ToEntity<Userinfo>();
            userinfo.StoreId = CurrentStore.Id;
            userinfo.Gid = System.Guid.NewGuid();
            userinfo.RequireReLogin = false;
            userinfo.Deleted = false;
            userinfo.CreatedUtc = System.DateTime.UtcNow;
            userinfo.LastActivityDateUtc = System.DateTime.UtcNow;
            await _userinfoService.InsertUserinfoAsync(userinfo);
            // Runs after the insert because the password is keyed by userinfo.Id; OriginalPassword
            // from the body is passed as is.
            await _userinfoPasswordService.SetUserinfoPasswordAsync(userinfo.Id, model.OriginalPassword);

            // Each SelectRoleList entry's Value is passed to TransferRoleByGuids, and the result
            // replaces the user's roles; a null SelectRoleList makes ToList throw.
            var role = await _roleService.TransferRoleByGuids(model.SelectRoleList.ToList().Select(r => r.Value));
            await _userRoleService.SetUserRoleAsync(userinfo.Id, role);

            return Success();
        }

        /// <summary>
        /// 编辑
        /// </summary>
        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromBody]UserinfoModel model)
        {
            var userinfo = await _userinfoService.GetUserinfoByGuidAsync(gid.ToGuid());
            if (userinfo == null || userinfo.StoreId != CurrentStore.Id)
            {
                return Error(ResponseCode.NotFound, "该用户信息信息不存在");
            }
            userinfo = model.ToEntity(userinfo);
            // Every successful edit sets RequireReLogin to true after mapping, overriding whatever
            // the body sent. The password is not touched here.
            userinfo.RequireReLogin = true;
            await _userinfoService.UpdateUserinfoAsync(userinfo);

            // Roles are reassigned from the body on every edit, in the same way as on create.
            var role = await _roleService.TransferRoleByGuids(model.SelectRoleList.ToList().Select(r => r.Value));
            await _userRoleService.SetUserRoleAsync(userinfo.Id, role);

            return Success();
        }

        /// <summary>
        /// 删除
        /// </summary>
        [HttpDelete("{gid}")]
        public async Task<IActionResult> Delete(string gid)
        {
            var userinfo = await _userinfoService.GetUserinfoByGuidAsync(gid.ToGuid());
            // A user from another store gets the same not-found reply as a missing one.
            if (userinfo == null || userinfo.StoreId != CurrentStore.Id)
            {
                return Error(ResponseCode.NotFound, "该用户信息信息不存在");
            }
            await _userinfoService.DeleteUserinfoAsync(userinfo);
            return Success();
        }

        /// <summary>
        /// 获取列表预处理
        /// </summary>
        [HttpGet("listpre")]
        public async Task<IActionResult> GetListPre()
        {
            var model = new UserinfoListPreModel();
            model = await _userinfoModelFactory.PrepareUserinfoListPreModelAsync(model);
            return Json(model);
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        [HttpGet("list")]
        public async Task<IActionResult> GetList(string searchText = "", int page = 1, int pageSize = 0)
        {
            var model = new UserinfoPagedListModel() { Page = page, PageSize = pageSize };
            // The current store's Id and searchText go to the service; the remaining filters are
            // passed as 0 or null.
            var pagedList = await _userinfoService.GetPagedListAsync(CurrentStore.Id, 0, null, null, null, model.PageIndex, model.PageSize, searchText);

            model = await _userinfoModelFactory.PrepareUserinfoPagedListModelAsync(model, pagedList);
            return Json(model);
        }
    }
}
