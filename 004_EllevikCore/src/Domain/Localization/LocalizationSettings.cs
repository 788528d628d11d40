using Ellevik.Core.Configuration;

namespace Ellevik.Core.Domain.Localization;

/// <summary>本地化设置</summary>
public partial class LocalizationSettings : ISettings
{
    /// <summary>是否启用带语言代码的SEO友好网址</summary>
    public bool SeoFriendlyUrlsForLanguagesEnabled { get; set; }
}
