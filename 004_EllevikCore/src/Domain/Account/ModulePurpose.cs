using System.ComponentModel;

namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 模块用途
/// </summary>
public enum ModulePurpose
{
    /// <summary>
    /// 内部系统
    /// </summary>
    [Description("内部系统")]
    InternalSystem = 1,

    /// <summary>
    /// 网站菜单
    /// </summary>
    [Description("网站菜单")]
    Site = 2,

    /// <summary>
    /// 网站底部菜单
    /// </summary>
    [Description("网站底部菜单")]
    SiteFootbar = 3
}
