using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Localization
{ 
    /// <summary>
    /// 语言分页列表模型
    /// </summary>
    public record LanguagePagedListModel : BasePagedModel
    {
    }
}
