using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Contracts
{
    /// <summary>
    /// Model used to build contract log paged list
    /// </summary>
    public record ContractLogPagedListModel : BasePagedModel
    {
    }
}
