using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Security;

/// <summary>安全设置</summary>
public partial class SecuritySettings : ISettings
{
    /// <summary>加密密钥</summary>
    public string EncryptionKey { get; set; }

    /// <summary>允许访问后台的IP地址（逗号分隔）</summary>
    public string AdminAreaAllowedIpAddresses { get; set; }

    /// <summary>是否启用蜜罐</summary>
    public bool HoneypotEnabled { get; set; }

    /// <summary>蜜罐输入框名称</summary>
    public string HoneypotInputName { get; set; }

    /// <summary>请求头是否允许非ASCII字符</summary>
    public bool AllowNonAsciiCharactersInHeaders { get; set; }
}
