/*
 * Wires the HTTP request pipeline and starts scheduled tasks. ConfigureRequestPipeline lets the
 * engine configure first, then adds exception handling, static files, keep-alive, routing,
 * authentication middleware and endpoints from discovered route and SPA providers; unhandled
 * exceptions become the same JSON error body controllers return. StartEngineAsync does nothing
 * until the database is installed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ellevik.Api.Framework.Controllers;
using Ellevik.Api.Framework.Mvc.Routing;
using Ellevik.Api.Framework.Mvc.Spa;
using Ellevik.Core.Infrastructure;
using Ellevik.Data;
using Ellevik.Services.Auth;
using Ellevik.Services.Common;
using Ellevik.Services.Logging;
using Ellevik.Services.ScheduleTasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace Ellevik.Api.Framework.Infrastructure.Extensions;

/// <summary>
/// 请求管道配置
/// </summary>
public static partial class ApplicationBuilderExtensions
{
    #region Utilities

    /// <summary>
    /// 未处理的异常：记录日志（已安装时）并返回 500 响应
    /// </summary>
    private static async Task HandleExceptionAsync(HttpContext context)
    {
        var exception = context.Features.Get<IExceptionHandlerFeature>()?.Error;
        // Logging is attempted only when the database is installed, and a failure while logging is
        // swallowed so the 500 response is still written.
        if (exception != null && DataSettingsManager.IsDatabaseInstalled())
        {
            try
            {
                await context.RequestServices.GetRequiredService<ILogger>().ErrorAsync(exception.Message, exception);
            }
            catch
            {
                //日志写入失败不影响响应
            }
        }

        // A null exception leaves msg null, so the body message becomes "InternalServerError".
        var result = new JsonResult(BaseController.CreateResponse(ResponseCode.InternalServerError, exception?.Message))
        {
            StatusCode = (int)ResponseCode.InternalServerError
        };
        // No controller runs here, so the JSON result is executed directly through the MVC
        // executor with a bare ActionContext.
        var executor = context.RequestServices.GetRequiredService<IActionResultExecutor<JsonResult>>();
        await executor.ExecuteAsync(new ActionContext(context, context.GetRouteData(), new ActionDescriptor()), result);
    }

    #endregion

    #region Methods

    /// <summary>
    /// 配置请求管道
    /// </summary>
    public static void ConfigureRequestPipeline(this IApplicationBuilder application)
    {
        EngineContext.Current.ConfigureRequestPipeline(application);

        // Registered before the rest, so exceptions thrown by any later middleware or endpoint
        // reach HandleExceptionAsync.
        application.UseExceptionHandler(new ExceptionHandlerOptions { ExceptionHandler = HandleExceptionAsync });
        application.UseStaticFiles();
        application.UseMiddleware<KeepAliveMiddleware>();
        application.UseRouting();
        // Placed after UseRouting, so the selected endpoint is already known when this middleware
        // runs.
        application.UseMiddleware<AuthMiddleware>();

        var typeFinder = Singleton<ITypeFinder>.Instance;
        application.UseEndpoints(endpoints =>
        {
            // Each provider is created with Activator, so it needs a public parameterless
            // constructor; higher Priority registers first, and all of them come before
            // MapControllers.
            foreach (var routeProvider in typeFinder.FindClassesOfType<IRouteProvider>()
                         .Select(type => (IRouteProvider)Activator.CreateInstance(type))
                         .OrderByDescending(provider => provider.Priority))
                routeProvider.RegisterRoutes(endpoints);

            endpoints.MapControllers();
        });

        foreach (var spaProvider in typeFinder.FindClassesOfType<ISpaProvider>()
                     .Select(type => (ISpaProvider)Activator.CreateInstance(type))
                     .OrderByDescending(provider => provider.Priority))
            spaProvider.RegisterSpas(application);
    }

    /// <summary>
    /// 启动引擎：数据库已安装时初始化并启动计划任务
    /// </summary>
    public static async Task StartEngineAsync(this IApplicationBuilder application)
    {
        if (!DataSettingsManager.IsDatabaseInstalled())
            return;

        var taskScheduler = EngineContext.Current.Resolve<ITaskScheduler>();
        await taskScheduler.InitializeAsync();
        taskScheduler.StartScheduler();
    }

    #endregion
}
