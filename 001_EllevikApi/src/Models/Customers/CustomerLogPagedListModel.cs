/*
 * Paged-list model for customer logs; adds no members beyond BasePagedModel.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Customers;
public record CustomerLogPagedListModel : BasePagedModel
{
}
