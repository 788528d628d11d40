using Ellevik.Api.Framework;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Models.NewsCenter;
using Ellevik.Core.Domain.NewsCenter;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.NewsCenter
{
    /// <summary>
    /// 新闻分类 model factory interface
    /// </summary>
    public partial interface INewsCategoryModelFactory
    {
        /// <summary>
        /// 准备新闻分类model
        /// </summary>
        /// <param name="model">分类列表Model</param>
        /// <param name="newsCategory">分类</param>
        Task<NewsCategoryModel> PrepareNewsCategoryModelAsync(NewsCategoryModel model, NewsCategory newsCategory);

        /// <summary>
        /// 准备分类树形列表model
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<NewsCategoryTreeListModel>> PrepareNewsCategoryTreeListModelAsync(IList<NewsCategory> newsCategoryList);

        /// <summary>
        /// 准备分类 list 预载入 model
        /// </summary>
        /// <param name="preModel">预载入model</param>
        Task<NewsCategoryListPreModel> PrepareNewsCategoryListPreModelAsync(NewsCategoryListPreModel preModel);

        /// <summary>
        /// 准备 新闻分类 级联列表
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<CascaderListModel>> PrepareNewsCategoryCascaderListAsync(bool insertNonSelect = false);

        /// <summary>
        /// 提交 新闻分类 模型 
        /// </summary>
        Task<NewsCategoryModel> PostNewsCategoryModelAsync(NewsCategoryModel model, SubmitMethod method = SubmitMethod.Create);
        /// <summary>
        /// Returns a Task despite the missing Async suffix, so callers must await it. The id is
        /// nullable, and the result comes back as a string array.
        /// </summary>
        Task<string[]> PrepareSelectedNewsCategoryCascader(int? selectedNewsCategoryId);
    }
}
