using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Account;

/// <summary>
/// Represents a Userinfo list pre-model (table headers)
/// </summary>
public record UserinfoListPreModel : BaseSourceModel;
