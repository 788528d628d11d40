/*
 * Holds a user account's personal, login, contact and status fields for editing or display, plus
 * option lists for gender and roles, on top of the shared entity base.
 */
using System.Collections.Generic;
using Ellevik.Api.Framework.Models;
using Ellevik.Core;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Ellevik.Api.Models.Account
{
    public record UserinfoModel : BaseEllevikEntityModel
    {
        #region Ctor

        /// <summary>
        /// The lists start empty rather than null, so code reading them before they are filled
        /// finds no items instead of null.
        /// </summary>
        public UserinfoModel()
        {
            GenderList = new List<string>();
            SelectRoleList = new List<SelectListItem>();
            RoleList = new List<SelectListItem>();
        }

        #endregion

        #region Properties

        public string Realname { get; set; }
        public string IdNumber { get; set; }
        public string Gender { get; set; }
        public string Username { get; set; }
        public string OriginalPassword { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string Birthday { get; set; }
        public string AdminComment { get; set; }
        public bool IsAdmin { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Gender options are plain strings, while both role lists hold text and value pairs.
        /// </summary>
        public IList<string> GenderList { get; set; }
        public IList<SelectListItem> SelectRoleList { get; set; }
        public IList<SelectListItem> RoleList { get; set; }

        #endregion
    }
}
