/*
 * Serves the sign-in endpoints under api/auth: password login, mobile login, reading the signed-in
 * account, and logout. Both login actions look up a user and require it to belong to the store
 * resolved for the current request, with the user whose Id is 1 exempt. They then sign the user in
 * through the auth service and return an AuthUserModel. GetUser builds the same model from the
 * account that is already signed in.
 */
using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Models.Auth;
using Ellevik.Core;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Utility;
using Ellevik.Services.Account;
using Ellevik.Services.Auth;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace Ellevik.Api.Controllers.Auth
{
    [Route("api/auth")]
    public class AuthController : BaseController
    {
        #region Fields
        private IAuthService _authService;
        private IUserinfoService _userinfoService;
        private IDeptService _deptService;
        private IStoreContext _storeContext;
        #endregion

        #region Ctor
        public AuthController(
            IAuthService authService,
            IUserinfoService userinfoService,
            IDeptService deptService,
            IStoreContext storeContext)
        {
            _authService = authService;
            _userinfoService = userinfoService;
            _deptService = deptService;
            _storeContext = storeContext;
        }
        #endregion

        #region action
        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("login")]
        public async Task<IActionResult> Login([FromBody] PasswordLoginModel model)
        {
            // The store is fetched first because the user check below compares against its Id.
            // Without a store, the request stops with NotFound.
            var store = _storeContext.GetCurrentStore();
            if (store == null)
                return Error(ResponseCode.NotFound, "企业配置信息不存在");

            var userinfo = await _userinfoService.GetUserinfoByUsernameAsync(model.LoginName);
            if (userinfo == null)
                return Error(ResponseCode.NotFound, "用户不存在");

            // A user found by name but tied to another store is rejected before any password
            // check. Only Id 1 passes regardless of store.
            if (userinfo.Id != 1 && userinfo.StoreId != store.Id)
                return Error(ResponseCode.InternalServerError, "用户不存在，请检查登录域名是否正确");

            var pwvalid = await _userinfoService.ValidateUserinfoPassword(userinfo.Id, model.Password);
            if (!pwvalid)
                return Error(ResponseCode.NotFound, "用户名或密码错误");

            // Sign-in happens only after the password check succeeds, so the fields built below
            // describe an account that is already signed in.
            await _authService.SignInAsync(userinfo, true);

            // The "N" format writes the Guid as 32 hex digits without hyphens.
            var authUser = new AuthUserModel
            {
                UserinfoGuid = userinfo.Gid.ToString("N"),
                Realname = userinfo.Realname
            };

            var dept = await _deptService.GetEntityByIdAsync(userinfo.DeptId);
            // If no department is found, the null-conditional chain yields null and DeptName stays
            // null.
            authUser.DeptName = dept?.DeptName.ToPlaceHolderString();
            authUser.Avatar = await _userinfoService.GetUserinfoPhotoUrlAsync(userinfo.Id);
            authUser.RequireReLogin = userinfo.RequireReLogin;
            // Login reports the last login time, while GetUser reports the last activity time.
            authUser.TimeStamp = CommonHelper.GetTimeStamp(userinfo.LastLoginDateUtc);

            return Success(authUser);
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("mobile")]
        public async Task<IActionResult> Mobile([FromBody] MobileLoginModel model)
        {
            // Unlike Login, this path finds the user by mobile number alone and does not fetch the
            // store up front.
            var userinfo = await _userinfoService.GetUserinfoByMobileAsync(model.Mobile);
            if (userinfo == null)
                return Error(ResponseCode.NotFound, "用户不存在");

            // When no store resolves, ?.Id is null, so the comparison is true. Any user whose
            // StoreId has a value is then rejected unless its Id is 1.
            if (userinfo.Id != 1 && userinfo.StoreId != _storeContext.GetCurrentStore()?.Id)
                return Error(ResponseCode.InternalServerError, "用户不存在，请检查登录域名是否正确");

            await _authService.SignInAsync(userinfo, true);

            // This response leaves DeptName and Avatar unset, although Login and GetUser fill
            // them.
            var authUser = new AuthUserModel
            {
                UserinfoGuid = userinfo.Gid.ToString("N"),
                Realname = userinfo.Realname,
                RequireReLogin = userinfo.RequireReLogin,
                TimeStamp = CommonHelper.GetTimeStamp(userinfo.LastLoginDateUtc)
            };

            return Success(authUser);
        }

        /// <summary>
        /// 获取当前已登录的账户信息
        /// </summary>
        /// <returns></returns>
        [HttpGet("user")]
        public async Task<IActionResult> GetUser()
        {
            var userinfo = await _authService.GetAuthUserinfoAsync();
            // A missing or inactive account yields a JSON null body rather than an error code, so
            // callers must read null as signed out.
            if (userinfo == null || !userinfo.Active)
                return Json(null);

            var authUser = new AuthUserModel
            {
                UserinfoGuid = userinfo.Gid.ToString("N"),
                Realname = userinfo.Realname
            };

            var dept = await _deptService.GetEntityByIdAsync(userinfo.DeptId);
            authUser.DeptName = dept?.DeptName.ToPlaceHolderString();
            authUser.Avatar = await _userinfoService.GetUserinfoPhotoUrlAsync(userinfo.Id);
            authUser.RequireReLogin = userinfo.RequireReLogin;
            authUser.TimeStamp = CommonHelper.GetTimeStamp(userinfo.LastActivityDateUtc);

            return Json(authUser);
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <returns></returns>
        [HttpPost("logout")]
        public async Task<IActionResult> Logout()
        {
            // No check is made that anyone was signed in before signing out.
            await _authService.SignOutAsync();
            return Success(null);
        }

        #endregion
    }
}
