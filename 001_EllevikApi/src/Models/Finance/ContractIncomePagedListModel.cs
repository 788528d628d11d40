/*
 * Paged result type for contract income lists; it adds nothing to its paged base.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Finance;

public record ContractIncomePagedListModel : BasePagedModel
{
    
}
