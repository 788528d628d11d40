namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 用户可选语言
/// </summary>
public partial class UserLanguage
{
    /// <summary>
    /// 语言名称
    /// </summary>
    public string LanguageName { get; set; }

    /// <summary>
    /// 语言代码
    /// </summary>
    public string UniqueCode { get; set; }
}
