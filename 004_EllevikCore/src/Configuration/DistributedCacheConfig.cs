namespace Ellevik.Core.Configuration;

/// <summary>
/// 分布式缓存配置
/// </summary>
public partial class DistributedCacheConfig : IConfig
{
    /// <summary>
    /// 缓存类型
    /// </summary>
    public DistributedCacheType DistributedCacheType { get; set; } = DistributedCacheType.Memory;

    /// <summary>
    /// 是否启用
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// 连接字符串（Redis）
    /// </summary>
    public string ConnectionString { get; set; } = "127.0.0.1:6379,ssl=False";

    /// <summary>
    /// 实例名（键前缀）
    /// </summary>
    public string InstanceName { get; set; } = "Ellevik";
}

/// <summary>
/// 分布式缓存类型
/// </summary>
public enum DistributedCacheType
{
    /// <summary>
    /// 内存
    /// </summary>
    Memory,

    /// <summary>
    /// Redis
    /// </summary>
    Redis
}
