namespace Ellevik.Core.Configuration;

/// <summary>
/// 配置默认值
/// </summary>
public static partial class EllevikConfigurationDefaults
{
    /// <summary>
    /// 配置文件路径（相对内容根目录）
    /// </summary>
    public static string AppSettingsFilePath => "App_Data/appsettings.json";

    /// <summary>
    /// 环境配置文件路径（{0} 为环境名）
    /// </summary>
    public static string AppSettingsEnvironmentFilePath => "App_Data/appsettings.{0}.json";

    /// <summary>
    /// 国旗图片路径（{0} 为文件名）
    /// </summary>
    public static string FlagImagePath => "/images/flags/{0}";
}
