using Microsoft.AspNetCore.Builder;

namespace Ellevik.Api.Framework.Mvc.Spa;

/// <summary>
/// 单页应用提供者
/// </summary>
public partial interface ISpaProvider
{
    /// <summary>
    /// 注册单页应用
    /// </summary>
    void RegisterSpas(IApplicationBuilder application);

    /// <summary>
    /// 优先级（大的先注册）
    /// </summary>
    int Priority { get; }
}
