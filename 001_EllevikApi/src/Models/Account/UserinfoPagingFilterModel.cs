/*
 * Paging filter for user info lists that adds free SearchText to the base paging fields.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Account
{
    public record UserinfoPagingFilterModel : BasePagedModel
    {
        public string SearchText { get; set; }
    }
}
