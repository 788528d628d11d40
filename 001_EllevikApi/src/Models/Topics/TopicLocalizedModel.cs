/*
 * Holds one language's translated title and description for a topic, together with that language's
 * identifier, code and flag image.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Topics;

public record TopicLocalizedModel : ILocalizedLocaleModel
{
    #region Properties

    public int LanguageId { get; set; }

    public string UniqueCode { get; set; }

    public string FlagImage { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    #endregion
}
