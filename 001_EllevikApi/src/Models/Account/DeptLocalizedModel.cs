using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Account;

/// <summary>
/// ترجمة القسم
/// </summary>
public record DeptLocalizedModel : ILocalizedLocaleModel
{
    /// <summary>
    /// معرف اللغة
    /// </summary>
    public int LanguageId { get; set; }
    
    /// <summary>
    /// كود اللغة
    /// </summary>
    public string? UniqueCode { get; set; }

    /// <summary>
    /// صورة العلم
    /// </summary>
    public string? FlagImage { get; set; }

    /// <summary>
    /// اسم القسم
    /// </summary>
    public string? DeptName { get; set; }
}
