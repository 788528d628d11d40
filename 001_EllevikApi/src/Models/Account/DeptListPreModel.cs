/*
 * Holds optional search text for a list request, adding to BaseSourceModel's inherited fields.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Account;

public record DeptListPreModel : BaseSourceModel
{
    /// <summary>
    /// شريط البحث
    /// </summary>
    public string? SearchText { get; set; }
}
