/*
 * A display-name attribute whose base DisplayName is the resource key itself; the same key is also
 * exposed unchanged as ResourceKey.
 */
using System.ComponentModel;

namespace Ellevik.Core.Localization;

/// <summary>
/// 以语言资源键表示的显示名称
/// </summary>
public partial class LocaleDisplayNameAttribute : DisplayNameAttribute
{
    public LocaleDisplayNameAttribute(string resourceKey) : base(resourceKey)
    {
        ResourceKey = resourceKey;
    }

    /// <summary>
    /// 资源键
    /// </summary>
    public string ResourceKey { get; }
}
