using Ellevik.Core.Domain.Account;
using Ellevik.Services.Account;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.Auth {
	/// <summary>
	/// Represents service using cookie middleware for the authentication
	/// </summary>
	public partial interface IAuthService
	{
		/// <summary>
		/// Sign in
		/// </summary>
		/// <param name="userinfo">Userinfo</param>
		/// <param name="isPersistent">Whether the authentication session is persisted across multiple requests</param>
		Task SignInAsync(Userinfo userinfo, bool isPersistent = true);

		/// <summary>
		/// Sign out
		/// </summary>
		Task SignOutAsync();

		/// <summary>
		/// Get authenticated user
		/// </summary>
		/// <returns>Userinfo</returns>
		Task<Userinfo> GetAuthUserinfoAsync();
	}
}
