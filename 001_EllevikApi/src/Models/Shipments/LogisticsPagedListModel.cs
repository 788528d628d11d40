/*
 * Paged list model for logistics records that adds nothing to its paging base.
 */
using Ellevik.Api.Framework.Models;
using Ellevik.Core.Domain.Shipments;

namespace Ellevik.Api.Models.Shipments;

public record LogisticsPagedListModel : BasePagedModel
{
}
