namespace Ellevik.Core.Infrastructure;

/// <summary>
/// 全局单例存放处
/// </summary>
public partial class Singleton<T>
{
    /// <summary>
    /// 单例实例
    /// </summary>
    public static T Instance { get; set; }
}
