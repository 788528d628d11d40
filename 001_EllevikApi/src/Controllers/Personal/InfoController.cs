/*
 * Lets the signed-in user read their own profile, change contact fields and change their password.
 * The read starts from CurrentUserinfo and reloads the full record, adding the department name and
 * avatar thumbnail path from their own services. Update and password change take a Gid from the
 * route, load that record and continue only if it belongs to the current user. Another user's Gid
 * is answered the same way as a missing one.
 */
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Api.Models.Personal;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Ellevik.Services.Media;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Personal
{
    /// <summary>
    /// 个人信息接口
    /// </summary>
    [Route("api/personal/[controller]")]
    public class InfoController : BaseAuthorizeController
    {
        #region --Fields--
        private readonly IUserinfoService _userinfoService;
        private readonly IUserinfoPasswordService _userinfoPasswordService;
        private readonly IDeptService _deptService;
        private readonly IPictureService _pictureService;
        #endregion

        #region --Constructor--
        /// <summary>
        /// Ctor
        /// </summary>
        public InfoController(
            IUserinfoService userinfoService,
            IUserinfoPasswordService userinfoPasswordService,
            IDeptService deptService,
            IPictureService pictureService)
        {
            this._userinfoService = userinfoService;
            this._userinfoPasswordService = userinfoPasswordService;
            this._deptService = deptService;
            this._pictureService = pictureService;
        }
        #endregion

        // GET: api/<controller>
        [HttpGet]
        public async Task<IActionResult> Get()
        {
            // The record is reloaded by the current user's Id, while the department name below
            // uses CurrentUserinfo.DeptId rather than the reloaded record.
            var userinfo = await _userinfoService.GetUserinfoByIdAsync(CurrentUserinfo.Id);
            // The avatar takes two calls: the picture is fetched by PictureId, then its
            // thumbnail's local path is computed from that picture.
            InfoModel model = new InfoModel
            {
                Gid = userinfo.Gid.ToString("N"),
                Username = userinfo.Username,
                Realname = userinfo.Realname,
                DeptName = await _deptService.GetDeptNameAsync(CurrentUserinfo.DeptId),
                Mobile = userinfo.Mobile,
                Email = userinfo.Email,
                IdNumber = userinfo.IdNumber,
                Avatar = await _pictureService.GetThumbLocalPathAsync(await _pictureService.GetPictureByIdAsync(userinfo.PictureId))
            };
            return Json(model);
        }

        // PUT api/<controller>/5
        [HttpPut("{gid}")]
        public async Task<IActionResult> Put(string gid, [FromBody] InfoModel model)
        {
            var data = await _userinfoService.GetUserinfoByGuidAsync(gid.ToGuid());
            if (data == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            if (data.Gid != CurrentUserinfo.Gid)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            // Only Mobile, Email and IdNumber are copied; any other values in the model are
            // ignored by this action.
            data.Mobile = model.Mobile;
            data.Email = model.Email;
            data.IdNumber = model.IdNumber;
            await _userinfoService.UpdateUserinfoAsync(data);
            return Success();
        }

        [HttpGet("setpassword/{gid}")]
        public async Task<IActionResult> SetPassword(string gid, string oldPassword, string newPassword)
        {
            var userinfo = await _userinfoService.GetUserinfoByGuidAsync(gid.ToGuid());
            if (userinfo == null)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            if (userinfo.Gid != CurrentUserinfo.Gid)
            {
                return await ErrorAsync(ResponseCode.NotFound);
            }
            // The old password is checked against the stored one by user Id. A false result
            // rejects the change before anything is written.
            var isNeedResetPassword = await _userinfoService.ValidateUserinfoPassword(userinfo.Id, oldPassword);
            if(!isNeedResetPassword)
            {
                return Error(ResponseCode.NotFound, "原密码错误");
            }
            // The new password is stored hashed, whatever format the old one had.
            await _userinfoPasswordService.SetUserinfoPasswordAsync(userinfo.Id, newPassword, PasswordFormat.Hashed);
            return Success();
        }
    }
}
