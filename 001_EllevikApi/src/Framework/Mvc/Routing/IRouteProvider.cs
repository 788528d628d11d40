using Microsoft.AspNetCore.Routing;

namespace Ellevik.Api.Framework.Mvc.Routing;

/// <summary>
/// 路由提供者
/// </summary>
public partial interface IRouteProvider
{
    /// <summary>
    /// 注册路由
    /// </summary>
    void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder);

    /// <summary>
    /// 优先级（大的先注册）
    /// </summary>
    int Priority { get; }
}
