using Ellevik.Core.Configuration;
using Ellevik.Core.Infrastructure;
using Ellevik.Data.Configuration;

namespace Ellevik.Data;

/// <summary>
/// 数据设置管理
/// </summary>
public static partial class DataSettingsManager
{
    /// <summary>
    /// 读取数据配置：总是取当前 AppSettings 中的 DataConfig 节（含环境变量覆盖），因此 reload 与 fileProvider 无需另行处理
    /// </summary>
    public static DataConfig LoadSettings(IEllevikFileProvider fileProvider = null, bool reload = false)
    {
        return Singleton<AppSettings>.Instance?.Get<DataConfig>() ?? new DataConfig();
    }

    /// <summary>
    /// 数据库是否已安装
    /// </summary>
    public static bool IsDatabaseInstalled(bool reload = false)
    {
        var settings = LoadSettings(reload: reload);

        return !string.IsNullOrWhiteSpace(settings.ConnectionString) && settings.DataBaseInitializeComplete;
    }

    /// <summary>
    /// 系统版本（不为 null）
    /// </summary>
    public static string GetSystemMode()
    {
        return LoadSettings().SystemMode ?? string.Empty;
    }
}
