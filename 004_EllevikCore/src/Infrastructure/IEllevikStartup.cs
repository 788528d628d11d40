using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Ellevik.Core.Infrastructure;

/// <summary>
/// 启动配置（由引擎按 Order 查找并执行）
/// </summary>
public partial interface IEllevikStartup
{
    /// <summary>
    /// 排序号
    /// </summary>
    int Order { get; }

    /// <summary>
    /// 注入服务
    /// </summary>
    void ConfigureServices(IServiceCollection services, IConfiguration configuration);

    /// <summary>
    /// 配置中间件
    /// </summary>
    void Configure(IApplicationBuilder application);
}
