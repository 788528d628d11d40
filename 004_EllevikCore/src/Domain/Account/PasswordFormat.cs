namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 密码格式
/// </summary>
public enum PasswordFormat
{
    /// <summary>
    /// 明文
    /// </summary>
    Clear = 0,

    /// <summary>
    /// 哈希
    /// </summary>
    Hashed = 1,

    /// <summary>
    /// 加密
    /// </summary>
    Encrypted = 2
}
