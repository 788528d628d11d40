using Microsoft.AspNetCore.Http;

namespace Ellevik.Services.Auth
{
    /// <summary>
    /// Authentication default values.
    /// </summary>
    public static class EllevikAuthDefaults
    {
        /// <summary>
        /// Default value used for main authentication
        /// </summary>
        public static string AuthScheme => "Auth";

        /// <summary>
        /// Default value used for external authentication
        /// </summary>
        public static string ExternalAuthScheme => "ExternalAuth";

        /// <summary>
        /// Default value for the issuer of claim
        /// </summary>
        public static string ClaimsIssuer => "ExampleIssuer";

        /// <summary>
        /// Login path
        /// </summary>
        public static PathString LoginPath => new PathString("/login");

        /// <summary>
        /// Access denied path
        /// </summary>
        public static PathString AccessDeniedPath => new PathString("/page-not-found");

        /// <summary>
        /// Stores unauthorized attempts under this key
        /// </summary>
        public static string ExternalAuthErrorsSessionKey => "ellevik.externalauth.errors";

    }
}
