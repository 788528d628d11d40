/*
 * Holds one language's customer name, description, flag image and code, selected by LanguageId, as
 * an ILocalizedLocaleModel record.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Customers;

public record CustomerLocalizedModel : ILocalizedLocaleModel
{
    /// <summary>
    /// Хэл
    /// </summary>
    public int LanguageId { get; set; }
    /// <summary>
    /// These strings stay null until assigned, despite their non-nullable type.
    /// </summary>
    public string UniqueCode { get; set; } = null!;

    public string FlagImage { get; set; } = null!;
    public string CustomerName { get; set; } = null!;
    public string Description { get; set; } = null!;
}
