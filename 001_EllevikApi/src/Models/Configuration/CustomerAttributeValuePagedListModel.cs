/*
 * Declares no members; everything it carries is inherited from BasePagedModel.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Configuration
{
    public record CustomerAttributeValuePagedListModel : BasePagedModel
    {
    }
}
