/*
 * Record holding one language's news category name, with its language id, unique code and flag
 * image.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.NewsCenter;

public record NewsCategoryLocalizedModel : ILocalizedLocaleModel
{
    public int LanguageId { get; set; }
    public string UniqueCode { get; set; }
    public string FlagImage { get; set; }
    public string NewsCategoryName { get; set; }
}
