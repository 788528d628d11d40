
/*
 * Builds the conventional MVC routes, with an optional language segment in front.
 * BaseRouteProvider produces that segment pattern. It returns an empty string when the database is
 * not installed or SEO-friendly language URLs are off. RouteProvider maps the language route only
 * when the pattern is non-empty, then adds the area, default, error and page-not-found routes.
 */
namespace Ellevik.Api.Infrastructure
{
    using Ellevik.Core;
    using Ellevik.Core.Domain.Localization;
    using Ellevik.Api.Framework.Mvc.Routing;
    using Ellevik.Core.Infrastructure;
    using Ellevik.Data;
    using Ellevik.Services.Installation;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// 路由基类
    /// </summary>
    public class BaseRouteProvider
    {
        #region Methods

        /// <summary>
        /// 获取国际化路由地址
        /// </summary>
        /// <returns>保存语言地址的前缀</returns>
        protected string GetLanguageRoutePattern()
        {
            // Because && short-circuits, LocalizationSettings is resolved from the engine only
            // after the database check passes.
            if (DataSettingsManager.IsDatabaseInstalled(false) && EngineContext.Current.Resolve<LocalizationSettings>().SeoFriendlyUrlsForLanguagesEnabled)
            {
                var defaultLanguage = "en";

                // Tripled braces emit one literal brace, so the result is a single route parameter
                // holding the language route-value name, a two-character limit, the transformer
                // name and a default of en.
                return $"{{{EllevikPathRouteDefaults.LanguageRouteValue}:maxlength(2):{EllevikPathRouteDefaults.LanguageParameterTransformer}={defaultLanguage}}}";
            }
         
            // An empty result tells RegisterRoutes to skip the language route.
            return string.Empty;

        }

        #endregion
    }
    /// <summary>
    /// Represents provider that provided routes needed to work with database data
    /// </summary>
    public class RouteProvider : BaseRouteProvider, IRouteProvider
    {
        #region Methods

        /// <summary>
        /// Register routes
        /// </summary>
        /// <param name="endpointRouteBuilder">Route builder</param>
        public void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder)
        {
            // The same pattern also prefixes the page-not-found route, which becomes just
            // /page-not-found when the pattern is empty.
            var languageRoutePattern = GetLanguageRoutePattern();

            if (!string.IsNullOrEmpty(languageRoutePattern))
            {
                //前台页面
                endpointRouteBuilder.MapControllerRoute(name: "DefaultWithLanguageCode", pattern: $"{languageRoutePattern}/{{controller=Home}}/{{action=Index}}/{{id?}}");
            }

            // This route is mapped ahead of Default, and {area:exists} matches only area names
            // that some controller declares.
            endpointRouteBuilder.MapControllerRoute(name: "areaRoute", pattern: "{area:exists}/{controller=Home}/{action=Index}/{id?}");
            endpointRouteBuilder.MapControllerRoute(name: "Default", pattern: "{controller=Home}/{action=Index}/{id?}");
            //error
            endpointRouteBuilder.MapControllerRoute(name: "Error", pattern: "error", defaults: new { controller = "Common", action = "Error" });

            //page not found
            endpointRouteBuilder.MapControllerRoute(name: "PageNotFound", pattern: languageRoutePattern + "/page-not-found", defaults: new { controller = "Common", action = "PageNotFound" });
        }

        /// <summary>
        /// Gets a priority of route provider
        /// </summary>
        public int Priority => 0;

        #endregion
    }
}
