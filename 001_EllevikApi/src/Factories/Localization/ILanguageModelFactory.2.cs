using Ellevik.Api.Models.Localization;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Localization
{
    /// <summary>
    /// 语言包
    /// </summary>
    public partial interface ILanguageModelFactory
    {
        /// <summary>
        /// 准备 语言包 分页列表 模型
        /// </summary>
        /// <returns></returns>
        Task<LanguagePagedListModel> PrepareLanguagePagedListModelAsync();
    }
}
