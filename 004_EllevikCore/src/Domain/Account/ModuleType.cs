using System.ComponentModel;

namespace Ellevik.Core.Domain.Account;

/// <summary>
/// 模块类型
/// </summary>
public enum ModuleType
{
    /// <summary>
    /// 模块
    /// </summary>
    [Description("模块")]
    Module = 1,

    /// <summary>
    /// 功能
    /// </summary>
    [Description("功能")]
    Function = 2,

    /// <summary>
    /// 按钮
    /// </summary>
    [Description("按钮")]
    Button = 3,

    /// <summary>
    /// 页面
    /// </summary>
    [Description("页面")]
    Page = 4,

    /// <summary>
    /// 资源
    /// </summary>
    [Description("资源")]
    Resource = 5
}
