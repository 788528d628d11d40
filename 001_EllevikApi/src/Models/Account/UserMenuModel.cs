/*
 * A menu entry whose Children hold nested entries, forming a tree of any depth.
 */
using System.Collections.Generic;

namespace Ellevik.Api.Models.Account
{
    public record UserMenuModel
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public string MenuIcon { get; set; }

        public IEnumerable<UserMenuModel> Children { get; set; }
    }
}
