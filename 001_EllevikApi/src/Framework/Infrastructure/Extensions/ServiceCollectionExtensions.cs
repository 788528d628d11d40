/*
 * Registers the application's services with the DI container in two steps that must run in order:
 * ConfigureApplicationSettings stores the type finder in Singleton<ITypeFinder> and binds every
 * IConfig, and ConfigureApplicationServices reads that type finder to discover implementations by
 * scanning assemblies. Most infrastructure and business services are registered with TryAdd, so
 * the first registration for an interface is kept; the startup classes run through the engine at
 * the very end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ellevik.Api.Framework.Mvc.Filters;
using Ellevik.Api.Framework.Mvc.Routing;
using Ellevik.Core;
using Ellevik.Core.Caching;
using Ellevik.Core.Configuration;
using Ellevik.Core.Events;
using Ellevik.Core.Infrastructure;
using Ellevik.Data;
using Ellevik.Services.Auth;
using Ellevik.Services.Caching;
using Ellevik.Services.Common;
using Ellevik.Services.Configuration;
using Ellevik.Services.Events;
using Ellevik.Services.Logging;
using Ellevik.Services.ScheduleTasks;
using FluentValidation;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Ellevik.Api.Framework.Infrastructure.Extensions;

/// <summary>
/// 服务注册
/// </summary>
public static partial class ServiceCollectionExtensions
{
    #region Utilities

    /// <summary>
    /// 注册接口在 Ellevik 程序集中的第一个实现类（实现类由其他部分提供，按接口查找）
    /// </summary>
    private static void AddImplementation(IServiceCollection services, ITypeFinder typeFinder, Type serviceType, ServiceLifetime lifetime)
    {
        // Ordering by FullName makes the choice stable when several classes implement the
        // interface; if none is found nothing is registered, and TryAdd keeps any earlier
        // registration.
        var implementationType = typeFinder.FindClassesOfType(serviceType).OrderBy(type => type.FullName).FirstOrDefault();
        if (implementationType != null)
            services.TryAdd(new ServiceDescriptor(serviceType, implementationType, lifetime));
    }

    /// <summary>
    /// Ellevik.Services 中每个 I*Service 接口注册到其实现类
    /// </summary>
    private static void AddServices(IServiceCollection services)
    {
        var assembly = typeof(IAuthService).Assembly;
        // Sorted by FullName so that, with TryAddScoped below, the alphabetically first class wins
        // when two classes implement the same service interface.
        var implementationTypes = assembly.GetTypes()
            .Where(type => type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition)
            .OrderBy(type => type.FullName);

        foreach (var implementationType in implementationTypes)
        {
            // Only non-generic interfaces declared in the same assembly and named I…Service count,
            // so a class implementing both IFooService and IDisposable is registered only for
            // IFooService.
            foreach (var serviceType in implementationType.GetInterfaces().Where(type =>
                         type.Assembly == assembly && !type.IsGenericType && type.Name.StartsWith('I') && type.Name.EndsWith("Service")))
                services.TryAddScoped(serviceType, implementationType);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// 读取配置：每个 IConfig 取同名配置节，缺少的节写入配置文件，结果存入 Singleton&lt;AppSettings&gt;
    /// </summary>
    public static void ConfigureApplicationSettings(this IServiceCollection services, WebApplicationBuilder builder)
    {
        // Set first, since this file provider is passed to SaveAppSettings below and registered as
        // a singleton in ConfigureApplicationServices.
        CommonHelper.DefaultFileProvider = new EllevikFileProvider(builder.Environment);

        var typeFinder = new AppDomainTypeFinder();
        // Must be set here because ConfigureApplicationServices and the request pipeline read
        // Singleton<ITypeFinder>.Instance.
        Singleton<ITypeFinder>.Instance = typeFinder;

        var configurations = typeFinder.FindClassesOfType<IConfig>()
            .Select(type =>
            {
                var config = (IConfig)Activator.CreateInstance(type);
                // Each config binds the section named after its class, e.g. DistributedCacheConfig
                // from the "DistributedCacheConfig" section; a missing section leaves the values
                // set by the constructor.
                builder.Configuration.GetSection(type.Name).Bind(config);
                return config;
            })
            .ToList();

        var appSettings = AppSettingsHelper.SaveAppSettings(configurations, CommonHelper.DefaultFileProvider, false);
        services.AddSingleton(appSettings);
    }

    /// <summary>
    /// 注册应用服务并执行所有 IEllevikStartup
    /// </summary>
    public static void ConfigureApplicationServices(this IServiceCollection services, WebApplicationBuilder builder)
    {
        var typeFinder = Singleton<ITypeFinder>.Instance;
        var appSettings = Singleton<AppSettings>.Instance;
        var engine = EngineContext.Create();

        services.AddHttpContextAccessor();
        services.AddSingleton(CommonHelper.DefaultFileProvider);
        services.AddHttpClient<StoreHttpClient>();

        //数据
        services.AddScoped(_ => DataProviderManager.GetDataProvider(DataSettingsManager.LoadSettings().DataProvider));
        // Open generic registration: each IRepository<T> resolves to EntityRepository<T> for the
        // same T.
        services.AddScoped(typeof(IRepository<>), typeof(EntityRepository<>));

        //缓存
        services.AddSingleton<ICacheKeyManager, CacheKeyManager>();
        // A singleton open generic, so one IConcurrentCollection<T> instance is shared app-wide
        // for each T.
        services.AddSingleton(typeof(IConcurrentCollection<>), typeof(ConcurrentCollection<>));
        AddImplementation(services, typeFinder, typeof(IShortTermCacheManager), ServiceLifetime.Scoped);
        var distributedCacheConfig = appSettings.Get<DistributedCacheConfig>();
        // Redis is used only when distributed caching is enabled and its type is Redis; every
        // other setting falls back to an in-memory distributed cache.
        if (distributedCacheConfig.Enabled && distributedCacheConfig.DistributedCacheType == DistributedCacheType.Redis)
        {
            AddImplementation(services, typeFinder, typeof(IRedisConnectionWrapper), ServiceLifetime.Singleton);
            services.AddSingleton<IDistributedCache, RedisDistributedCache>();
            services.AddScoped<IStaticCacheManager, RedisCacheManager>();
        }
        else
        {
            services.AddDistributedMemoryCache();
            services.AddScoped<IStaticCacheManager, MemoryDistributedCacheManager>();
        }
        // Resolves to the same scoped IStaticCacheManager instance, so both interfaces share one
        // object per scope.
        services.AddScoped<ICacheKeyService>(serviceProvider => serviceProvider.GetRequiredService<IStaticCacheManager>());

        //上下文、事件、日志、计划任务
        AddImplementation(services, typeFinder, typeof(IWorkContext), ServiceLifetime.Scoped);
        AddImplementation(services, typeFinder, typeof(IStoreContext), ServiceLifetime.Scoped);
        AddImplementation(services, typeFinder, typeof(IWebHelper), ServiceLifetime.Scoped);
        AddImplementation(services, typeFinder, typeof(ILogger), ServiceLifetime.Scoped);
        services.AddScoped<IEventPublisher, EventPublisher>();
        AddImplementation(services, typeFinder, typeof(IScheduleTaskRunner), ServiceLifetime.Scoped);
        AddImplementation(services, typeFinder, typeof(ITaskScheduler), ServiceLifetime.Singleton);
        // Tasks are registered as their own concrete types, not under IScheduleTask.
        foreach (var taskType in typeFinder.FindClassesOfType<IScheduleTask>())
            services.TryAddScoped(taskType);

        //业务服务
        AddServices(services);

        //事件消费者
        foreach (var consumerType in typeFinder.FindClassesOfType(typeof(IConsumer<>)))
        {
            // A class consuming several event types gets one registration per closed IConsumer<T>
            // it implements.
            foreach (var serviceType in consumerType.GetInterfaces().Where(type =>
                         type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IConsumer<>)))
                services.AddScoped(serviceType, consumerType);
        }

        //设置：按当前商店从数据库读取
        foreach (var settingsType in typeFinder.FindClassesOfType<ISettings>())
        {
            // Settings are resolved per scope, so each request reads them for its own current
            // store.
            services.AddScoped(settingsType, serviceProvider =>
            {
                // Before installation, or when there is no current store, settings load for store
                // 0.
                var storeId = DataSettingsManager.IsDatabaseInstalled()
                    ? serviceProvider.GetRequiredService<IStoreContext>().GetCurrentStore()?.Id ?? 0
                    : 0;

                return serviceProvider.GetRequiredService<ISettingService>().LoadSettingAsync(settingsType, storeId).Result;
            });
        }

        //对象映射：Api 程序集中的 Profile（Ellevik.Api.Infrastructure.Mapper 的扩展方法经此使用 IMapper）
        services.AddAutoMapper(typeof(ServiceCollectionExtensions).Assembly);

        //模型验证器
        foreach (var validatorType in typeof(ServiceCollectionExtensions).Assembly.GetTypes()
                     .Where(type => type.IsClass && !type.IsAbstract && !type.IsGenericTypeDefinition))
        {
            // ValidatorFilter looks up IValidator<T> for an argument's exact runtime type, so a
            // validator is found only for the type it is declared for.
            foreach (var serviceType in validatorType.GetInterfaces().Where(type =>
                         type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IValidator<>)))
                services.AddScoped(serviceType, validatorType);
        }

        //登录（Cookie）
        services.AddAuthentication(EllevikAuthDefaults.AuthScheme)
            .AddCookie(EllevikAuthDefaults.AuthScheme, options =>
            {
                // HttpOnly keeps the auth cookie out of reach of client-side script.
                options.Cookie.HttpOnly = true;
                options.LoginPath = EllevikAuthDefaults.LoginPath;
                options.AccessDeniedPath = EllevikAuthDefaults.AccessDeniedPath;
            });

        //MVC（Newtonsoft JSON）
        services.Configure<RouteOptions>(options =>
            options.ConstraintMap[EllevikPathRouteDefaults.LanguageParameterTransformer] = typeof(LanguageParameterTransformer));
        // ValidatorFilter is added globally, so the arguments of every controller action are
        // validated.
        services.AddControllers(options => options.Filters.Add<ValidatorFilter>())
            .AddNewtonsoftJson();

        //启动配置（Api 的 EllevikStartup、EllevikSiteStartup 等）
        engine.ConfigureServices(services, builder.Configuration);
    }

    #endregion
}
