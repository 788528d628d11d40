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
    /// 用户信息 model factory 接口
    /// </summary>
    public partial interface IUserinfoModelFactory
    {
        /// <summary>
        /// 准备 用户信息 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="userinfo">用户信息</param>
        /// <returns></returns>
        Task<UserinfoModel> PrepareUserinfoModelAsync(UserinfoModel model, Userinfo userinfo);

        /// <summary>
        /// 准备 用户信息 预载入 模型
        /// </summary>
        /// <param name="preModel">预载入</param>
        /// <returns></returns>
        Task<UserinfoListPreModel> PrepareUserinfoListPreModelAsync(UserinfoListPreModel preModel);

        /// <summary>
        /// 准备 用户信息 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="userinfoPagedList">用户信息分页列表</param>
        /// <returns></returns>
        Task<UserinfoPagedListModel> PrepareUserinfoPagedListModelAsync(UserinfoPagedListModel model, IPagedList<Userinfo> userinfoPagedList);


        /// <summary>
        /// Returns the module permission nodes for one user as a concrete List.
        /// </summary>
        Task<List<Nodes>> UserModulePermissionsAsync(int userinfoId);

        /// <summary>
        /// The result is keyed by string, so two entries with the same text cannot both be held.
        /// Dictionary does not promise enumeration order, so the optional firstIncludeItem may not
        /// come out first.
        /// </summary>
        Task<Dictionary<string, int>> PrepareSalesListAsync(string firstIncludeItem = "");

        /// <summary>
        /// Same shape and caveats as PrepareSalesListAsync: string keys must be unique, and
        /// Dictionary order is not guaranteed when binding a drop-down.
        /// </summary>
        Task<Dictionary<string, int>> PrepareDeptListAsync(string firstIncludeItem = "");
    }
}
