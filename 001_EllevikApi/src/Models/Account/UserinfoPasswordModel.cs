/*
 * Holds a user's identifying and contact fields plus a new password value, on top of the shared
 * entity base.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Account
{
    public record UserinfoPasswordModel : BaseEllevikEntityModel
    {
        public string Username { get; set; }
        public string Realname { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string NewUserinfoPassword { get; set; }
    }
}
