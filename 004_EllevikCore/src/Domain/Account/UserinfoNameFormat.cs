namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 用户名称显示格式
/// </summary>
public enum UserinfoNameFormat
{
    /// <summary>
    /// 显示电子邮箱
    /// </summary>
    ShowEmails = 1,

    /// <summary>
    /// 显示用户名
    /// </summary>
    ShowUsernames = 2,

    /// <summary>
    /// 显示全名
    /// </summary>
    ShowFullNames = 3,

    /// <summary>
    /// 显示名字
    /// </summary>
    ShowFirstName = 4
}
