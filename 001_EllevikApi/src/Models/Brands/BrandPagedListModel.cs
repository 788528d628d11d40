using Ellevik.Api.Framework.Models;
namespace Ellevik.Api.Models.Brands;

/// <summary>
/// Represents a brand paged list model
/// </summary>
public record BrandPagedListModel : BasePagedModel
{
}
