using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Ellevik.Services.Auth
{
    /// <summary>
    /// Represents service using cookie middleware for the authentication
    /// </summary>
    public class CookieAuthService : IAuthService
    {
        #region Fields

        private UserinfoSettings _userinfoSettings;
        private IUserinfoService _userinfoService;
        private IHttpContextAccessor _httpContextAccessor;

        /// <summary>
        /// Per-instance cache of the signed-in user. It is set on sign-in or on the first
        /// successful lookup and cleared on sign-out.
        /// </summary>
        private Userinfo _cachedUserinfo;

        #endregion

        #region Ctor

        public CookieAuthService(UserinfoSettings userinfoSettings,
            IUserinfoService userinfoService,
            IHttpContextAccessor httpContextAccessor)
        {
            _userinfoSettings = userinfoSettings;
            _userinfoService = userinfoService;
            _httpContextAccessor = httpContextAccessor;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sign in
        /// </summary>
        /// <param name="userinfo">Userinfo</param>
        /// <param name="isPersistent">Whether the authentication session is persisted across multiple requests</param>
        public virtual async Task SignInAsync(Userinfo userinfo, bool isPersistent = true)
        {
            if (userinfo == null)
                throw new ArgumentNullException(nameof(userinfo));

            //create claims for user's username and email
            var claims = new List<Claim>();

            // Only a non-empty username or email becomes a claim. GetAuthUserinfoAsync looks users
            // up by the name claim alone, so a user signed in without a username is not found
            // later.
            if (!string.IsNullOrEmpty(userinfo.Username))
                claims.Add(new Claim(ClaimTypes.Name, userinfo.Username, ClaimValueTypes.String, EllevikAuthDefaults.ClaimsIssuer));

            if (!string.IsNullOrEmpty(userinfo.Email))
                claims.Add(new Claim(ClaimTypes.Email, userinfo.Email, ClaimValueTypes.Email, EllevikAuthDefaults.ClaimsIssuer));

            //create principal for the current authentication scheme
            var userIdentity = new ClaimsIdentity(claims, EllevikAuthDefaults.AuthScheme);
            var userPrincipal = new ClaimsPrincipal(userIdentity);

            // The ticket expires 12 hours after sign-in, persistent or not. For example, one
            // issued at 08:00 UTC expires at 20:00 UTC.
            var authenticationProperties = new AuthenticationProperties
            {
                AllowRefresh = true,
                // Refreshing the authentication session should be allowed.

                ExpiresUtc = DateTime.UtcNow.AddHours(12),
                // The time at which the authentication ticket expires. A 
                // value set here overrides the ExpireTimeSpan option of 
                // CookieAuthenticationOptions set with AddCookie.

                IsPersistent = isPersistent,
                // Whether the authentication session is persisted across 
                // multiple requests. When used with cookies, controls
                // whether the cookie's lifetime is absolute (matching the
                // lifetime of the authentication ticket) or session-based.

                IssuedUtc = DateTime.UtcNow
                // The time at which the authentication ticket was issued.
            };

            //sign in
            await _httpContextAccessor.HttpContext.SignInAsync(EllevikAuthDefaults.AuthScheme, userPrincipal, authenticationProperties);

            // These stamps are saved after the cookie is issued, so if the update fails, the
            // cookie is already set. Sign-in also clears any forced re-login flag.
            userinfo.LastLoginDateUtc = DateTime.UtcNow;
            userinfo.LastActivityDateUtc = DateTime.UtcNow;
            userinfo.RequireReLogin = false;
            await _userinfoService.UpdateUserinfoAsync(userinfo);
            // Later calls on this instance return this object without reading the cookie again.
            _cachedUserinfo = userinfo;
        }

        /// <summary>
        /// Sign out
        /// </summary>
        public virtual async Task SignOutAsync()
        {
            //reset cached user
            _cachedUserinfo = null;

            //and sign out from the current authentication scheme
            await _httpContextAccessor.HttpContext.SignOutAsync(EllevikAuthDefaults.AuthScheme);
        }

        /// <summary>
        /// Get authenticated user
        /// </summary>
        /// <returns>Userinfo</returns>
        public virtual async Task<Userinfo> GetAuthUserinfoAsync()
        {
            //whether there is a cached user
            if (_cachedUserinfo != null)
                return _cachedUserinfo;

            // With no HTTP context, such as outside a request, there is no user. This check comes
            // after the cache, so a cached user is still returned.
            if (_httpContextAccessor.HttpContext == null)
                return null;

            //try to get authenticated user identity
            var authenticateResult = await _httpContextAccessor.HttpContext.AuthenticateAsync(EllevikAuthDefaults.AuthScheme);
            if (!authenticateResult.Succeeded)
                return null;

            Userinfo userinfo = null;

            //try to get user by username
            var usernameClaim = authenticateResult.Principal.FindFirst(claim => claim.Type == ClaimTypes.Name
                && claim.Issuer.Equals(EllevikAuthDefaults.ClaimsIssuer, StringComparison.InvariantCultureIgnoreCase));

            // Only a name claim from this application's issuer counts, compared ignoring case.
            // Inactive or deleted users are treated as signed out and are not cached, so every
            // call repeats the lookup.
            if (usernameClaim != null)
                userinfo = await _userinfoService.GetUserinfoByUsernameAsync(usernameClaim.Value);

            //whether the found user is available
            if (userinfo == null || !userinfo.Active || userinfo.Deleted)
                return null;

            //cache authenticated user
            _cachedUserinfo = userinfo;

            return _cachedUserinfo;
        }

        #endregion
    }
}
