/*
 * Inherits everything from BasePagedModel and adds no members of its own.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Localization
{
    public record LocaleStringResourcePagedListModel:BasePagedModel
    {
    }
}
