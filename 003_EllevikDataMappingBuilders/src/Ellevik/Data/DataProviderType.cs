namespace Ellevik.Data;

/// <summary>
/// 数据提供程序类型
/// </summary>
public enum DataProviderType
{
    /// <summary>
    /// PostgreSQL
    /// </summary>
    PostgreSQL = 1
}
