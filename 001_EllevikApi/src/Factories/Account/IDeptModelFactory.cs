using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Stores;
using Microsoft.AspNetCore.Mvc.Rendering;

using System.Threading.Tasks;
using FluentValidation.Results;
using Ellevik.Core;

namespace Ellevik.Api.Factories.Account
{
    /// <summary>
    /// 部门 model factory 接口
    /// </summary>
    public partial interface IDeptModelFactory
    {
        /// <summary>
        /// 准备 部门 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="dept">dept</param>
        /// <returns></returns>
        Task<DeptModel> PrepareDeptModelAsync(DeptModel model, Dept dept);

        /// <summary>
        /// 准备 部门 预载入 模型
        /// </summary>
        /// <param name="preModel">预载入</param>
        /// <returns></returns>
        Task<DeptListPreModel> PrepareDeptListPreModelAsync(DeptListPreModel preModel);

        /// <summary>
        /// 准备 部门 分页列表 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="deptPagedList"></param>
        /// <returns></returns>
        Task<DeptPagedListModel> PrepareDeptPagedListModelAsync(DeptPagedListModel model, IPagedList<Dept> deptPagedList);
    }
}
