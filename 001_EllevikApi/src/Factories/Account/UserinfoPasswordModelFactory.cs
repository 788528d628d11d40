/*
 * Copies the user's username, real name, mobile and email onto the given model and returns that
 * same instance; other model fields are left as they were.
 */
using Ellevik.Api.Models.Account;
using Ellevik.Core.Domain.Account;


namespace Ellevik.Api.Factories.Account
{
    /// <summary>
    /// Represents the userinfo password model factory
    /// </summary>
    public class UserinfoPasswordModelFactory : IUserinfoPasswordModelFactory
    {
        #region Ctor

        public UserinfoPasswordModelFactory()
        {
        }

        #endregion

        #region Methods

        public virtual async Task<UserinfoPasswordModel> PrepareUserinfoPasswordModelAsync(UserinfoPasswordModel model, Userinfo userinfo)
        {
            await Task.Run(() =>
            {
                model.Username = userinfo.Username;
                model.Realname = userinfo.Realname;
                model.Mobile = userinfo.Mobile;
                model.Email = userinfo.Email;
            });

            return model;
        }

        #endregion


    }
}
