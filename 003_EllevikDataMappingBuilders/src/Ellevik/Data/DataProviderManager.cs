/*
 * Maps a provider type to a new provider instance on every call; only PostgreSQL is handled, and
 * any other value throws NotSupportedException.
 */
using System;

namespace Ellevik.Data;

/// <summary>
/// 数据提供程序管理
/// </summary>
public static partial class DataProviderManager
{
    /// <summary>
    /// 按类型获取数据提供程序
    /// </summary>
    public static IEllevikDataProvider GetDataProvider(DataProviderType dataProviderType)
    {
        return dataProviderType switch
        {
            DataProviderType.PostgreSQL => new PostgreSqlDataProvider(),
            _ => throw new NotSupportedException($"Not supported data provider name: '{dataProviderType}'")
        };
    }
}
