using Ellevik.Core.Domain.Account;
using Ellevik.Core;
using Ellevik.Data;
using Ellevik.Services.Security;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Ellevik.Services.Account;

/// <summary>
/// Userinfo password service
/// </summary>
public partial interface IUserinfoPasswordService
{
    /// <summary>
    /// Insert a userinfo password
    /// </summary>
    /// <param name="userinfoPassword">The userinfo password entity</param>
    Task InsertUserinfoPasswordAsync(UserinfoPassword userinfoPassword);

    /// <summary>
    /// Update a userinfo password
    /// </summary>
    /// <param name="userinfoPassword">The userinfo password entity</param>
    Task UpdateUserinfoPasswordAsync(UserinfoPassword userinfoPassword);

    /// <summary>
    /// Gets a userinfo password
    /// </summary>
    /// <param name="userinfoId">Userinfo identifier</param>
    /// <returns>Userinfo password</returns>
    Task<UserinfoPassword> GetUserinfoPasswordByUserinfoIdAsync(int userinfoId);

    /// <summary>
    /// Set a userinfo password
    /// </summary>
    /// <param name="userinfoId">Userinfo identifier</param>
    /// <param name="password">Passsord</param>
    /// <param name="passwordFormat">Password format</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    Task SetUserinfoPasswordAsync(int userinfoId, string password, PasswordFormat passwordFormat = PasswordFormat.Hashed);
}
