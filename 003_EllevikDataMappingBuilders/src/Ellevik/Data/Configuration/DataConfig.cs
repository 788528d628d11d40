using Ellevik.Core.Configuration;

namespace Ellevik.Data.Configuration;

/// <summary>
/// 数据配置
/// </summary>
public partial class DataConfig : IConfig
{
    /// <summary>
    /// 连接字符串
    /// </summary>
    public string ConnectionString { get; set; } = string.Empty;

    /// <summary>
    /// 数据提供程序
    /// </summary>
    public DataProviderType DataProvider { get; set; } = DataProviderType.PostgreSQL;

    /// <summary>
    /// 系统版本：Advanced、Standard、WebSite
    /// </summary>
    public string SystemMode { get; set; } = string.Empty;

    /// <summary>
    /// 数据库是否已初始化
    /// </summary>
    public bool DataBaseInitializeComplete { get; set; }
}
