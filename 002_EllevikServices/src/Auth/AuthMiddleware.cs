/*
 * Records the request's original path and path base in an authentication feature, then lets each
 * request-handler scheme try to handle the request itself. If one does, the pipeline stops there.
 * Otherwise, or after a handler throws, it authenticates with the default scheme, sets the user if
 * a principal comes back, and calls the next middleware.
 */
using Ellevik.Core.Domain.Account;
using Ellevik.Core.Domain.Authentication;
using Ellevik.Core.Infrastructure;
using Ellevik.Data;
using Ellevik.Services.Logging;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;

namespace Ellevik.Services.Auth
{
    /// <summary>
    /// Represents middleware that authenticates the request and logs external authentication errors
    /// </summary>
    public class AuthMiddleware
    {
        private readonly RequestDelegate _next;

        public IAuthenticationSchemeProvider Schemes { get; set; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="schemes">Authentication scheme provider</param>
        /// <param name="next">Next middleware</param>
        public AuthMiddleware(IAuthenticationSchemeProvider schemes, RequestDelegate next)
        {
            Schemes = schemes;
            _next = next;
        }

        public async Task InvokeAsync(HttpContext context)
        {
            // Set before any handler runs, so the path as first received stays readable if the
            // request path is later changed.
            context.Features.Set<IAuthenticationFeature>(new AuthenticationFeature
            {
                OriginalPath = context.Request.Path,
                OriginalPathBase = context.Request.PathBase
            });

            // Give any IAuthenticationRequestHandler schemes a chance to handle the request
            var handlers = EngineContext.Current.Resolve<IAuthenticationHandlerProvider>();
            foreach (var scheme in await Schemes.GetRequestHandlerSchemesAsync())
            {
                try
                {
                    // A handler returning true has finished the request, so neither later schemes
                    // nor the next middleware run.
                    if (await handlers.GetHandlerAsync(context, scheme.Name) is IAuthenticationRequestHandler handler &&
                        await handler.HandleRequestAsync())
                        return;
                }
                catch (Exception ex)
                {
                    // The exception is swallowed and the loop moves to the next scheme; the
                    // database check comes first, so settings are resolved only once it is
                    // installed.
                    if (DataSettingsManager.IsDatabaseInstalled() &&
                        EngineContext.Current.Resolve<ExternalAuthenticationSettings>().LogErrors)
                        await EngineContext.Current.Resolve<ILogger>().ErrorAsync(ex.Message, ex);
                }
            }

            var defaultAuthenticate = await Schemes.GetDefaultAuthenticateSchemeAsync();
            if (defaultAuthenticate != null)
            {
                // A failed result or one without a principal leaves the existing context.User
                // unchanged.
                var result = await context.AuthenticateAsync(defaultAuthenticate.Name);
                // Only set HttpContext.User when result.Principal is not null.
                if (result?.Principal != null)
                    context.User = result!.Principal;
            }
            // Reached when no request handler finished the request, including when there is no
            // default scheme.
            await _next(context);
        }
    }
}
