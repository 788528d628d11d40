using System.Collections.Generic;
using System.Threading.Tasks;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Services.Localization;

/// <summary>
/// 语言服务接口
/// </summary>
public partial interface ILanguageService
{
    /// <summary>
    /// 按Id获取语言
    /// </summary>
    /// <param name="languageId">语言Id</param>
    Task<Language> GetLanguageByIdAsync(int languageId);

    /// <summary>
    /// 按代码（唯一代码或语言文化）获取语言；代码为空时返回默认语言
    /// </summary>
    /// <param name="languageCode">语言代码，如 zh 或 zh-CN</param>
    /// <param name="returnDefaultIfNotFound">找不到时是否返回默认语言</param>
    Task<Language> GetLanguageByCodeAsync(string languageCode = null, bool returnDefaultIfNotFound = false);

    /// <summary>
    /// 获取全部语言（按显示顺序）
    /// </summary>
    /// <param name="showHidden">是否包含未启用的语言</param>
    /// <param name="storeId">站点Id（大于 0 时只取映射到该站点的语言）</param>
    Task<IList<Language>> GetAllLanguagesAsync(bool showHidden = false, int storeId = 0);

    /// <summary>
    /// 获取用户可选语言
    /// </summary>
    Task<IList<UserLanguage>> GetUserLanguagesAsync();
}
