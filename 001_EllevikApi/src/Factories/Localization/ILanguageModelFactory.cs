using Ellevik.Api.Models.Localization;

namespace Ellevik.Api.Factories.Localization;
/// <summary>
/// 语言模型工厂接口
/// </summary>
public partial interface ILanguageModelFactory
{

    /// <summary>
    /// 准备LanguagePagedListModel
    /// </summary>
    /// <returns></returns>
    Task<LanguagePagedListModel> PrepareLanguagePagedListModelAsync();

}
