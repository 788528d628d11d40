using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Account;

/// <summary>
/// الأقسام
/// </summary>
public record DeptPagedListModel : BasePagedModel;
