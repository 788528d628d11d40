using Ellevik.Api.Models.NewsCenter;
using Ellevik.Core.Domain.NewsCenter;
using Ellevik.Api.Framework.Models;
using Ellevik.Api.Framework;

namespace Ellevik.Api.Factories.NewsCenter;
/// <summary>
/// 新闻类别模型工厂接口
/// </summary>
public partial interface INewsCategoryModelFactory
{
    /// <summary>
    /// 准备NewsCategoryModel
    /// </summary>
    /// <param name="model"></param>
    /// <param name="newsCategory"></param>
    /// <returns></returns>
    Task<NewsCategoryModel> PrepareNewsCategoryModelAsync(NewsCategoryModel model, 
        NewsCategory newsCategory);

    /// <summary>
    /// 准备NewsCategoryTreeListModels
    /// </summary>
    /// <param name="newsCategoryList"></param>
    /// <returns></returns>
    Task<IEnumerable<NewsCategoryTreeListModel>> PrepareNewsCategoryTreeListModelAsync(
        IList<NewsCategory> newsCategoryList);

    /// <summary>
    /// 准备NewsCategoryListPreModel
    /// </summary>
    /// <param name="newsCategoryListPreModel"></param>
    /// <returns></returns>
    Task<NewsCategoryListPreModel> PrepareNewsCategoryListPreModelAsync(
        NewsCategoryListPreModel newsCategoryListPreModel);

    /// <summary>
    /// NewsCategoryCascaderList
    /// </summary>
    /// <returns></returns>
    /// <param name="insertNonSelect">插入无选择项</param>
    Task<IEnumerable<CascaderListModel>> PrepareNewsCategoryCascaderListAsync(bool insertNonSelect = false);

    /// <summary>
    /// PostNewsCategoryModel
    /// </summary>
    /// <returns></returns>
    /// <param name="method">提交方式</param>
    Task<NewsCategoryModel> PostNewsCategoryModelAsync(NewsCategoryModel model, SubmitMethod method = SubmitMethod.Create);

    /// <summary>
    /// 准备添加回显数据
    /// </summary>
    /// <param name="selectedNewsCategoryId"></param>
    /// <returns></returns>
    Task<string[]> PrepareSelectedNewsCategoryCascader(int? selectedNewsCategoryId);
}
