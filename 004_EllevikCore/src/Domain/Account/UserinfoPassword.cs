using System;

namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 用户密码
/// </summary>
public partial class UserinfoPassword : BaseEntity
{
    /// <summary>
    /// 用户标识
    /// </summary>
    public int UserinfoId { get; set; }

    /// <summary>
    /// 密码
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// 密码盐
    /// </summary>
    public string PasswordSalt { get; set; }

    /// <summary>
    /// 密码格式标识
    /// </summary>
    public int PasswordFormatId { get; set; }

    /// <summary>
    /// 密码格式
    /// </summary>
    public PasswordFormat PasswordFormat { get => (PasswordFormat)PasswordFormatId; set => PasswordFormatId = (int)value; }

    /// <summary>
    /// 创建时间（UTC）
    /// </summary>
    public DateTime CreatedUtc { get; set; }
}
