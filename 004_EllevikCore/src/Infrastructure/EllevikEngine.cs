/*
 * Drives startup through the IEllevikStartup classes found by the type finder, then resolves
 * services. ConfigureServices and ConfigureRequestPipeline each rediscover and newly instantiate
 * the startups, sorted by Order. Instances are therefore not shared between the two phases.
 * Resolve returns null until ConfigureRequestPipeline (or a caller) sets ServiceProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Ellevik.Core.Infrastructure;

/// <summary>
/// 引擎
/// </summary>
public partial class EllevikEngine : IEngine
{
    #region Utilities

    /// <summary>
    /// 当前请求的服务提供者，没有请求时为根服务提供者
    /// </summary>
    protected virtual IServiceProvider GetServiceProvider()
    {
        // Inside a request the request-scoped RequestServices is used, so scoped services resolve
        // per request. Outside one it falls back to the root provider, or to null before
        // ServiceProvider is set.
        var httpContext = ServiceProvider?.GetService<IHttpContextAccessor>()?.HttpContext;

        return httpContext?.RequestServices ?? ServiceProvider;
    }

    /// <summary>
    /// 按 Order 排序的启动配置实例
    /// </summary>
    protected virtual IList<IEllevikStartup> GetStartups()
    {
        // Creates and stores the default finder when none is registered, so ConfigureServices can
        // register that same instance afterwards.
        var typeFinder = Singleton<ITypeFinder>.Instance ??= new AppDomainTypeFinder();

        // Activator.CreateInstance needs a public parameterless constructor on each startup class.
        // OrderBy is stable, so startups with equal Order keep their discovery order.
        return typeFinder.FindClassesOfType<IEllevikStartup>()
            .Select(type => (IEllevikStartup)Activator.CreateInstance(type))
            .OrderBy(startup => startup.Order)
            .ToList();
    }

    #endregion

    #region Methods

    /// <summary>
    /// 执行所有启动配置的服务注入
    /// </summary>
    public virtual void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        foreach (var startup in GetStartups())
            startup.ConfigureServices(services, configuration);

        services.AddSingleton(Singleton<ITypeFinder>.Instance);
    }

    /// <summary>
    /// 执行所有启动配置的中间件配置
    /// </summary>
    public virtual void ConfigureRequestPipeline(IApplicationBuilder application)
    {
        ServiceProvider = application.ApplicationServices;

        foreach (var startup in GetStartups())
            startup.Configure(application);
    }

    /// <summary>
    /// 解析服务
    /// </summary>
    public virtual T Resolve<T>() where T : class => (T)Resolve(typeof(T));

    /// <summary>
    /// 解析服务
    /// </summary>
    public virtual object Resolve(Type type) => GetServiceProvider()?.GetService(type);

    /// <summary>
    /// 解析全部实现
    /// </summary>
    public virtual IEnumerable<T> ResolveAll<T>() => GetServiceProvider()?.GetServices<T>() ?? Enumerable.Empty<T>();

    #endregion

    #region Properties

    /// <summary>
    /// 根服务提供者
    /// </summary>
    public virtual IServiceProvider ServiceProvider { get; set; }

    #endregion
}
