using System.Threading.Tasks;
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Localization;

namespace Ellevik.Core;

/// <summary>
/// 工作上下文
/// </summary>
public partial interface IWorkContext
{
    /// <summary>
    /// 当前用户
    /// </summary>
    Task<Userinfo> GetCurrentUserinfoAsync();

    /// <summary>
    /// 后台工作语言
    /// </summary>
    Task<Language> GetWorkingLanguageAsync();

    /// <summary>
    /// 设置后台工作语言
    /// </summary>
    Task SetWorkingLanguageAsync(Language language);

    /// <summary>
    /// 站点工作语言
    /// </summary>
    Task<Language> GetSiteWorkingLanguageAsync();

    /// <summary>
    /// 设置站点工作语言
    /// </summary>
    Task SetSiteWorkingLanguageAsync(Language language);
}
