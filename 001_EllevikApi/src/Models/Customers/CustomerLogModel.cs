/*
 * Record pairing a customer identifier string with a comment, beyond BaseEllevikEntityModel.
 */
using Ellevik.Api.Framework.Models;
namespace Ellevik.Api.Models.Customers;

public record CustomerLogModel : BaseEllevikEntityModel
{
    public string CustomerGid { get; set; } = null!;
    public string Comment { get; set; } = null!;

}
