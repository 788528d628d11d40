/*
 * Turns cloud file category entities into view models: one category model, a tree list, cascader
 * options for a language id and the selected cascader value. Both the single model and the
 * cascader options take a language input, so callers choose the language.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.CloudFiles;
using Ellevik.Core.Domain.CloudFiles;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.CloudFiles
{
    /// <summary>
    /// 云盘分类 model factory
    /// </summary>
    public partial interface ICloudFileCategoryModelFactory
    {
        /// <summary>
        /// 准备分类模型
        /// </summary>
        /// <param name="model">分类列表Model</param>
        /// <param name="cloudFileCategory">分类</param>
        /// <param name="lang">当前语言</param>
        Task<CloudFileCategoryModel> PrepareCloudFileCategoryModelAsync(CloudFileCategoryModel model, CloudFileCategory cloudFileCategory, string lang = "");

        /// <summary>
        /// 准备分类树形列表model
        /// </summary>
        Task<IEnumerable<CloudFileCategoryTreeListModel>> PrepareCloudFileCategoryTreeListModelAsync(IList<CloudFileCategory> cloudFileCategoryList);

        /// <summary>
        /// 准备 分类 级联列表
        /// </summary>
        Task<IEnumerable<CascaderListModel>> PrepareCloudFileCategoryCascaderListAsync(int languageId, bool insertNonSelect = false);

        /// <summary>
        /// Takes a nullable category id and returns the cascader selection as a string array;
        /// unlike its siblings, it has no Async suffix although it returns a Task.
        /// </summary>
        Task<string[]> PrepareSelectedCloudFileCategoryCascader(int? selectedCloudFileCategoryId);
    }
}
