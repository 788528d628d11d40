
/*
 * Serves single-page front ends for every request not under /swagger or /api, and those two paths
 * continue down the main pipeline. In WebSite mode, /admin requests go to a branch serving
 * wwwroot/admin and all other requests go to one serving wwwroot/web. Any other mode uses one
 * branch serving wwwroot/html. Each MapWhen branch ends the request: it serves a matching static
 * file or falls back to its SPA default page.
 */
namespace Ellevik.Api.Infrastructure
{
    using Ellevik.Core.Infrastructure;
    using Ellevik.Api.Framework.Mvc.Spa;
    using Ellevik.Data;
    using Ellevik.Services.Installation;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.FileProviders;
    using System.IO;

    /// <summary>
    /// Represents SPA provider
    /// </summary>
    public class SpaProvider : ISpaProvider
    {
        /// <summary>
        /// Execute actions to configure applications SPA
        /// </summary>
        /// <param name="application">The Application Builder</param>
        public void RegisterSpas(IApplicationBuilder application)
        {
            // The host environment supplies the ContentRootPath used to build each physical folder
            // below.
            var env = application.ApplicationServices.GetRequiredService<IWebHostEnvironment>();
            // Any mode value that does not equal "WebSite" takes the single-branch path.
            if (DataSettingsManager.GetSystemMode().Equals("WebSite"))
            {
                application.MapWhen(context =>
                    context.Request.Path.StartsWithSegments(new PathString("/admin"))
                        && !context.Request.Path.StartsWithSegments(new PathString("/swagger"))
                        && !context.Request.Path.StartsWithSegments(new PathString("/api")), adminApp =>
                        {
                            // MapWhen does not strip the matched segment, so files are looked up
                            // by the full request path under this folder. This lambda runs while
                            // the pipeline is built, so a missing folder makes
                            // PhysicalFileProvider throw at startup.
                            adminApp.UseStaticFiles(new StaticFileOptions
                            {
                                FileProvider = new PhysicalFileProvider(Path.Combine(env.ContentRootPath, "wwwroot", "admin"))
                            });
                            // UseSpa rewrites any request not served as a file to DefaultPage, and
                            // with no DefaultPageStaticFileOptions set, that page is read from the
                            // web root.
                            adminApp.UseSpa(spa =>
                            {
                                spa.Options.DefaultPage = "/admin/index.html";
                            });
                        });
                // This test is the exact complement of the /admin test within non-API traffic, so
                // no request reaches both branches.
                application.MapWhen(context =>
                    !context.Request.Path.StartsWithSegments(new PathString("/admin"))
                        && !context.Request.Path.StartsWithSegments(new PathString("/swagger"))
                        && !context.Request.Path.StartsWithSegments(new PathString("/api")), adminApp =>
                        {
                            // Example: a request for /js/app.js is looked up as
                            // wwwroot/web/js/app.js.
                            adminApp.UseStaticFiles(new StaticFileOptions
                            {
                                FileProvider = new PhysicalFileProvider(Path.Combine(env.ContentRootPath, "wwwroot", "web"))
                            });
                            adminApp.UseSpa(spa =>
                            {
                                spa.Options.DefaultPage = "/web/index.html";
                            });
                        });
            }
            else
            {
                // Without the admin split, every non-API request lands in this one branch.
                application.MapWhen(context =>
                !context.Request.Path.StartsWithSegments(new PathString("/swagger"))
                    && !context.Request.Path.StartsWithSegments(new PathString("/api")), adminApp =>
                    {
                        adminApp.UseStaticFiles(new StaticFileOptions
                        {
                            FileProvider = new PhysicalFileProvider(Path.Combine(env.ContentRootPath, "wwwroot", "html"))
                        });
                        adminApp.UseSpa(spa =>
                        {
                            spa.Options.DefaultPage = "/html/index.html";
                        });
                    });
            }

        }

        /// <summary>
        /// Gets a priority of route provider
        /// </summary>
        public int Priority => 0;
    }
}
