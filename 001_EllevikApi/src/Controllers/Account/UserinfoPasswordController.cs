/*
 * Reads and sets a user's login password through GET and PUT endpoints keyed by a GUID string in
 * the route, within the caller's current store. Both actions look the user up by GUID and answer
 * NotFound when the user is missing, soft-deleted or in another store. GET fills a fresh password
 * model through the model factory. PUT passes the new password to the password service with the
 * Hashed format.
 */
using Ellevik.Api.Factories.Account;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Extensions;
using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Microsoft.AspNetCore.Mvc;

namespace Ellevik.Api.Controllers.Account;

/// <summary>
/// 用户信息登录密码接口
/// </summary>
[Route("api/account/[controller]")]
public class UserinfoPasswordController : BaseAuthorizeController
{
    #region  fields
    private IUserinfoService _userinfoService;
    private readonly IUserinfoPasswordService _userinfoPasswordService;
    private readonly IUserinfoPasswordModelFactory _userinfoPasswordModelFactory;
    #endregion
    #region viwe
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="userinfoService"></param>
    /// <param name="userinfoPasswordService"></param>
    /// <param name="userinfoPasswordModelFactory"></param>
    public UserinfoPasswordController(IUserinfoService userinfoService,
        IUserinfoPasswordService userinfoPasswordService, IUserinfoPasswordModelFactory userinfoPasswordModelFactory)
    {
        this._userinfoService = userinfoService;
        this._userinfoPasswordService = userinfoPasswordService;
        this._userinfoPasswordModelFactory = userinfoPasswordModelFactory;
    }
    #endregion
    #region action
    /// <summary>
    /// 密码信息编辑基础信息获取
    /// </summary>
    /// <param name="gid"></param>
    /// <returns></returns>
    [HttpGet("{gid}")]
    public async Task<IActionResult> Get(string gid)
    {
        var userinfo = await this._userinfoService.GetUserinfoByGuidAsync(gid.ToGuid());
        // The StoreId comparison keeps users of other stores out of reach; they get the same
        // NotFound as missing or deleted users.
        if (userinfo == null || userinfo.Deleted || userinfo.StoreId != CurrentStore.Id)
        {
            return Error(ResponseCode.NotFound, "用户信息不存在"); ;
        }
        // A new, empty model is passed in, so the factory supplies every value returned to the
        // client.
        var model = await this._userinfoPasswordModelFactory.PrepareUserinfoPasswordModelAsync(new Models.Account.UserinfoPasswordModel(), userinfo);
        return Json(model);
    }
    /// <summary>
    /// 设置密码
    /// </summary>
    /// <param name="gid"></param>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPut("{gid}")]
    public async Task<IActionResult> Put(string gid, [FromBody] Models.Account.UserinfoPasswordModel model)
    {
        var userinfo = await this._userinfoService.GetUserinfoByGuidAsync(gid.ToGuid());
        if (userinfo == null || userinfo.Deleted || userinfo.StoreId != CurrentStore.Id)
        {
            return Error(ResponseCode.NotFound, "该用户信息信息不存在");
        }
        // The service is given the user's internal Id rather than the route GUID. The password is
        // handed over as received, with the Hashed format chosen for storage.
        await this._userinfoPasswordService.SetUserinfoPasswordAsync(userinfo.Id, model.NewUserinfoPassword, PasswordFormat.Hashed);
        return Success();
    }
    #endregion
}
