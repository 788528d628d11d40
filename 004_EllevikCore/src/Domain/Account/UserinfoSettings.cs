using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 用户设置
/// </summary>
public partial class UserinfoSettings : ISettings
{
    /// <summary>
    /// 哈希密码格式（为空时用默认格式）
    /// </summary>
    public string HashedPasswordFormat { get; set; }

    /// <summary>
    /// 找回密码链接有效天数（0 为不过期）
    /// </summary>
    public int PasswordRecoveryLinkDaysValid { get; set; }

    /// <summary>
    /// 密码有效天数（0 为不过期）
    /// </summary>
    public int PasswordLifetime { get; set; }

    /// <summary>
    /// 用户名称显示格式
    /// </summary>
    public UserinfoNameFormat UserinfoNameFormat { get; set; }
}
