using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Ellevik.Core.Infrastructure;

/// <summary>
/// 引擎
/// </summary>
public partial interface IEngine
{
    /// <summary>
    /// 根服务提供者
    /// </summary>
    IServiceProvider ServiceProvider { get; set; }

    /// <summary>
    /// 执行所有启动配置的服务注入
    /// </summary>
    void ConfigureServices(IServiceCollection services, IConfiguration configuration);

    /// <summary>
    /// 执行所有启动配置的中间件配置
    /// </summary>
    void ConfigureRequestPipeline(IApplicationBuilder application);

    /// <summary>
    /// 解析服务
    /// </summary>
    T Resolve<T>() where T : class;

    /// <summary>
    /// 解析服务
    /// </summary>
    object Resolve(Type type);

    /// <summary>
    /// 解析全部实现
    /// </summary>
    IEnumerable<T> ResolveAll<T>();
}
