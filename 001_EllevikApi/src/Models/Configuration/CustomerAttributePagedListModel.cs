using Ellevik.Api.Framework.Models;

// ReSharper disable CheckNamespace
namespace Ellevik.Api.Models.Configuration;

/// <summary>
/// Represents a customer attribute paged model
/// </summary>
public record CustomerAttributePagedListModel : BasePagedModel
{
}
