using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Customers
{
    /// <summary>
    /// Represents a customer paged list model
    /// </summary>
    public record CustomerPagedListModel : BasePagedModel
    {
    }
}
