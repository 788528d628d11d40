namespace Ellevik.Core.Infrastructure;

/// <summary>
/// 引擎上下文
/// </summary>
public static partial class EngineContext
{
    /// <summary>
    /// 创建引擎（已存在时返回现有引擎）
    /// </summary>
    public static IEngine Create()
    {
        return Singleton<IEngine>.Instance ??= new EllevikEngine();
    }

    /// <summary>
    /// 替换引擎
    /// </summary>
    public static void Replace(IEngine engine)
    {
        Singleton<IEngine>.Instance = engine;
    }

    /// <summary>
    /// 当前引擎
    /// </summary>
    public static IEngine Current => Singleton<IEngine>.Instance ?? Create();
}
