using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Authentication;

/// <summary>
/// 外部认证设置
/// </summary>
public partial class ExternalAuthenticationSettings : ISettings
{
    /// <summary>
    /// 是否记录认证错误
    /// </summary>
    public bool LogErrors { get; set; }
}
