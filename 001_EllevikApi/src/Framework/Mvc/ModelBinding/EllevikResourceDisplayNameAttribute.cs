/*
 * Marks a display name by language resource key, passing the key to LocaleDisplayNameAttribute.
 */
using Ellevik.Core.Localization;

namespace Ellevik.Api.Framework.Mvc.ModelBinding;

/// <summary>
/// 以语言资源键表示的显示名称
/// </summary>
public partial class EllevikResourceDisplayNameAttribute : LocaleDisplayNameAttribute
{
    public EllevikResourceDisplayNameAttribute(string resourceKey) : base(resourceKey)
    {
    }
}
