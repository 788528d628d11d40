/*
 * Carries one language's product name, short content and description, identified by LanguageId, as
 * an ILocalizedLocaleModel implementation.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Products;

public record ProductLocalizedModel : ILocalizedLocaleModel
{
    public int LanguageId { get; set; }

    public string UniqueCode { get; set; }

    public string FlagImage { get; set; }

    public string ProductName { get; set; }

    public string ShortContent { get; set; }

    public string Description { get; set; }

}
