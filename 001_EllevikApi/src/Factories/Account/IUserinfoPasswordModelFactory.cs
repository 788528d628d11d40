/*
 * Declares how a user info entity fills a password model.
 */
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;
using System.Threading.Tasks;

namespace Ellevik.Api.Factories.Account
{
    public partial interface IUserinfoPasswordModelFactory
    {
        /// <summary>
        /// Returns the filled password model asynchronously.
        /// </summary>
        Task<UserinfoPasswordModel> PrepareUserinfoPasswordModelAsync(UserinfoPasswordModel model, Userinfo userinfo);
    }
}
