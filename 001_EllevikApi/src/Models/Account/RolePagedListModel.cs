using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Account;

/// <summary>
/// Represents a Role paged list model
/// </summary>
public record RolePagedListModel : BasePagedModel;
