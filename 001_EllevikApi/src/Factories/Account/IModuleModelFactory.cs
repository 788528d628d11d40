using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;
using Microsoft.AspNetCore.Mvc.Rendering;

using System.Threading.Tasks;
using System.Collections.Generic;

namespace Ellevik.Api.Factories.Account
{
    /// <summary>
    /// 模块 model factory 接口
    /// </summary>
    public partial interface IModuleModelFactory
    {
        /// <summary>
        /// 准备 模块 模型
        /// </summary>
        /// <param name="model">模型</param>
        /// <param name="module">模块</param>
        /// <param name="parentModuleId">父模块Id</param>
        /// <returns></returns>
        Task<ModuleModel> PrepareModuleModelAsync(ModuleModel model, Module module, int parentModuleId = 0);

        /// <summary>
        /// 准备 模块 Tree list 模型
        /// </summary>
        /// <param name="modulePurpose">模块用途</param>
        /// <returns></returns>
        Task<IList<ModuleTreeListModel>> PrepareModuleTreeListModelAsync(ModulePurpose modulePurpose);

        /// <summary>
        /// SubmitMethod.Create is the default. A caller editing an existing module must pass the
        /// method explicitly, or the submit goes through as Create. Returns the module model rather
        /// than a ResultModel.
        /// </summary>
        Task<ModuleModel> PostModuleModelAsync(ModuleModel model, SubmitMethod method = SubmitMethod.Create);
    }
}
