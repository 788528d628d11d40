/*
 * User info list model that adds nothing beyond the shared paging base.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Account
{
    public record UserinfoPagedListModel : BasePagedModel
    {
    }
}
