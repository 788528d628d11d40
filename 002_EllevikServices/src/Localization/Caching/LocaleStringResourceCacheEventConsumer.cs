using Ellevik.Core.Domain.Localization;
using Ellevik.Services.Caching;

namespace Ellevik.Services.Localization.Caching;

/// <summary>
/// 语言字符串资源缓存事件消费者（清除各语言的资源缓存）
/// </summary>
public partial class LocaleStringResourceCacheEventConsumer : CacheEventConsumer<LocaleStringResource>
{
}
